/*
 * xUnit tests covering loading, saving, reading back, checking and form editing of Config. xUnit
 * builds a new instance for each test, so each test gets its own random temp folder, created in
 * the constructor and deleted in Dispose. NewConfig optionally writes test.xml there and declares
 * a db section with three defaults. Each test therefore starts from known defaults and known file
 * contents.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ConfigNS;
using Xunit;

namespace ConfigNS.Tests
{
   public class ConfigTests : IDisposable
   {
      private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

      public ConfigTests()
      {
         Directory.CreateDirectory(this.folder);
      }

      public void Dispose()
      {
         // The delete is recursive because tests leave XML files and even a folder behind.
         Directory.Delete(this.folder, true);
      }

      private Config NewConfig(string xml)
      {
         // Null writes no file, which models a first start.
         if (xml != null) {
            File.WriteAllText(Path.Combine(this.folder, "test.xml"), xml);
         }
         Config config = new Config("test.xml", this.folder);
         config.sections.Add("db");
         config.sections["db"].settings.Add("host", "localhost");
         config.sections["db"].settings.Add("port", "5432");
         config.sections["db"].settings.Add("user", "admin");
         return config;
      }

      [Fact]
      public void LoadTakesValuesFromFileAndDefaultsForEmptyOrAbsent()
      {
         // host has a value, port is an empty element and user is absent. Load returns false, and
         // the empty port keeps its default 5432 just as the absent user keeps admin.
         Config config = NewConfig("<config><db><host>server</host><port></port></db></config>");

         Assert.False(config.Load());
         Settings settings = config.sections["db"].settings;
         Assert.Equal("server", settings["host"].value);
         Assert.True(settings["host"].wasInFile);
         Assert.Equal("5432", settings["port"].value);
         Assert.False(settings["port"].wasInFile);
         Assert.Equal("admin", settings["user"].value);
         Assert.False(settings["user"].wasInFile);
      }

      [Fact]
      public void LoadWritesMissingFileAndRejectsMalformedXml()
      {
         Config config = NewConfig(null);
         config.sections["db"].settings["host"].value = "server";

         // With no file, Load returns true and writes one. The in-memory value "server" survives,
         // and every setting then counts as found in the file.
         Assert.True(config.Load());
         Assert.True(File.Exists(config.FileName));
         Assert.Equal("server", config.sections["db"].settings["host"].value);
         Assert.True(config.sections["db"].settings["port"].wasInFile);

         Config broken = NewConfig("<config><db>");
         // Malformed XML raises XmlException, and its message includes the file path.
         XmlException e = Assert.Throws<XmlException>(() => broken.Load());
         Assert.Contains(broken.FileName, e.Message);
      }

      [Fact]
      public void SaveWritesEverySettingAndDropsUnknownElements()
      {
         // The undeclared elements old and gone are read past on Load and are missing from the
         // file after Save.
         Config config = NewConfig("<config><db><host>server</host><old>x</old></db><gone /></config>");
         config.Load();
         config.sections["db"].settings["port"].value = "6000";
         config.Save();

         Config second = NewConfig(null);
         // A true result here shows that Save wrote all three settings, including the unchanged
         // default for user.
         Assert.True(second.Load());
         Assert.Equal("server", second.sections["db"].settings["host"].value);
         Assert.Equal("6000", second.sections["db"].settings["port"].value);
         Assert.Equal("admin", second.sections["db"].settings["user"].value);
         string text = File.ReadAllText(config.FileName);
         Assert.DoesNotContain("old", text);
         Assert.DoesNotContain("gone", text);

         // A folder in the file's place denies writing even to root, as a write-protected folder does.
         Directory.CreateDirectory(Path.Combine(this.folder, "locked.xml"));
         Assert.Throws<IOException>(() => new Config("locked.xml", this.folder).Save());
      }

      [Fact]
      public void ReadFileReplacesSectionsWithFileContents()
      {
         // XML comments are skipped at both levels. ReadFile drops the declared db section, and
         // each value read also becomes its setting's default.
         Config config = NewConfig("<config><!-- a --><app><!-- b --><title>Test</title></app></config>");
         config.ReadFile();

         Assert.False(config.sections.SectionExists("db"));
         Setting title = config.sections["app"].settings["title"];
         Assert.Equal("Test", title.value);
         Assert.Equal("Test", title.defaultValue);

         // A missing file throws IOException, and a repeated section name throws
         // ArgumentException.
         Assert.Throws<IOException>(() => new Config("missing.xml", this.folder).ReadFile());
         Config repeated = NewConfig("<config><app /><app /></config>");
         Assert.Throws<ArgumentException>(() => repeated.ReadFile());
      }

      [Fact]
      public void CheckConfigListsEveryMissingEntry()
      {
         Config complete = NewConfig("<config><db><host>a</host><port>1</port><user>b</user></db></config>");
         complete.Load();
         Assert.True(complete.CheckConfig());

         Config partial = NewConfig("<config><db><host>a</host></db></config>");
         partial.Load();
         // The message lists each missing entry as section/name followed by a newline, and present
         // entries do not appear in it.
         Exception e = Assert.Throws<Exception>(() => partial.CheckConfig());
         Assert.Contains("db/port\n", e.Message);
         Assert.Contains("db/user\n", e.Message);
         Assert.DoesNotContain("db/host", e.Message);
      }

      [Fact]
      public void ConfigFormEditsSelectedSetting()
      {
         Config config = NewConfig(null);
         config.Load();
         using (ConfigForm form = new ConfigForm(config)) {
            form.Show();
            TreeView tree = (TreeView) form.Controls["treeViewConfig"];
            TextBox box = (TextBox) form.Controls["textBoxValue"];
            Button save = (Button) form.Controls["buttonOK"];

            // Selecting a setting node enables the box with that setting's value. The save button
            // stays disabled until an edit, and each edit is written straight into the setting.
            tree.SelectedNode = tree.Nodes["db"].Nodes["port"];
            Assert.True(box.Enabled);
            Assert.Equal("5432", box.Text);
            Assert.False(save.Enabled);

            box.Text = "6000";
            Assert.Equal("6000", config.sections["db"].settings["port"].value);
            Assert.True(save.Enabled);

            // A section node carries no value, so the box is disabled.
            tree.SelectedNode = tree.Nodes["db"];
            Assert.False(box.Enabled);
         }
      }
   }
}
