/*
 * One named string value with its default. The value starts equal to the default, and wasInFile
 * stays false until Load sets it.
 */
namespace ConfigNS
{
   // setting within a section
   public class Setting {
      public string name;
      public string value;
      public string defaultValue;
      public bool wasInFile;

      public Setting(string name, string defaultValue) {
         this.name = name;
         this.value = this.defaultValue = defaultValue;
      }

      public override string ToString()
      {
         return name + ": " + value;
      }
   }
}
