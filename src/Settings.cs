/*
 * Typed dictionary of the settings within one section, keyed by setting name. Add creates the
 * Setting with value and default both set, so key and name stay equal. A duplicate name throws,
 * and an unknown key reads as null.
 */
using System;
using System.Collections;

namespace ConfigNS
{

   public class Settings : DictionaryBase {

      public Setting this[string name] {
         get { return( (Setting) Dictionary[name]  );  }
         set { Dictionary[name] = value; }
      }

      public void Add(string settingName, string defaultValue) {
         Dictionary.Add(settingName, new Setting(settingName, defaultValue));
      }

      public void Remove(string settingName) {
         Dictionary.Remove(settingName);
      }

      public ICollection Values {
         get { return Dictionary.Values;  }
      }
		
      public ICollection Keys {
         get { return Dictionary.Keys;  }
      }

      public bool SettingExists(string settingName)
      {
         return Dictionary.Contains(settingName);
      }
   }
}
