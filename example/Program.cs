/*
 * Declares two sections with default settings and loads them from example.xml, writing the file
 * with defaults when it is absent. It then reports whether every entry was in the file, prints the
 * check's failure message and opens the edit form. Finally it reads the file into a second, empty
 * Config and prints each section/setting pair.
 */
using System;
using ConfigNS;

namespace ConfigExample
{
   public class Program
   {
      [STAThread]
      public static void Main()
      {
         // The file lies in the program's startup folder.
         Config config = new Config("example.xml");
         config.sections.Add("datenbank");
         config.sections["datenbank"].settings.Add("host", "localhost");
         config.sections["datenbank"].settings.Add("port", "5432");
         config.sections.Add("anzeige");
         config.sections["anzeige"].settings.Add("sprache", "de");

         // The first start finds no file and writes one with the defaults.
         bool complete = config.Load();
         Console.WriteLine("Datei: " + config.FileName);
         Console.WriteLine(complete ? "Alle Einträge standen in der Datei." : "Nicht alle Einträge standen in der Datei.");

         try {
            config.CheckConfig();
         }
         catch (Exception e) {
            Console.WriteLine(e.Message);
         }

         config.ShowConfigForm();

         // This Config declares no sections, so ReadFile fills it only from what the file holds at
         // this point.
         Config readBack = new Config("example.xml");
         readBack.ReadFile();
         foreach (Section section in readBack.sections.Values) {
            foreach (Setting setting in section.settings.Values) {
               Console.WriteLine(section.name + "/" + setting);
            }
         }
      }
   }
}
