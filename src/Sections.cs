/*
 * Typed dictionary of sections keyed by name, built on DictionaryBase. Add creates the Section
 * itself, so key and name always match. A duplicate name throws, and the indexer returns null for
 * an unknown name.
 */
using System;
using System.Collections;

namespace ConfigNS
{
   public class Sections : DictionaryBase {
      public Section this[string name] {
         get { return( (Section) Dictionary[name]  );  }
         set { Dictionary[name] = value; }
      }

      public void Add(string sectionName) {
         Dictionary.Add(sectionName, new Section(sectionName));
      }

      public void Remove(string sectionName) {
         Dictionary.Remove(sectionName);
      }

      public ICollection Values {
         get { return Dictionary.Values;  }
      }
		
      public ICollection Keys {
         get { return Dictionary.Keys;  }
      }

      public bool SectionExists(string sectionName)
      {
         return Dictionary.Contains(sectionName);
      }
   }
}
