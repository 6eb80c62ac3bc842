/*
 * A named group holding its own settings collection; the name serves as its dictionary key and as
 * its XML element name.
 */
namespace ConfigNS
{
   // section definition
   public class Section 
   {
      public string name;
      public Settings settings;

      public Section(string sectionName) {
         this.name = sectionName;
         this.settings = new Settings();
      }

      public override string ToString()
      {
         return name;
      }
   }
}
