/*
 * Keeps named sections of named string settings and stores them as an XML file shaped
 * config/section/setting, with a WinForms dialog for editing the values. Callers register sections
 * and settings with defaults, then call Load. Load copies each value found in the file into its
 * setting and falls back to the default otherwise. If the file cannot be read, Load first creates
 * it from the current values. Save rewrites the whole file from memory. ConfigForm works on the
 * same Config instance, so its edits change the in-memory settings at once and reach disk only
 * through Save.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace ConfigNS
{
   public class Config
   {
      /// <summary>
      /// Holds the full path after construction, not the bare name that was passed in.
      /// </summary>
      private string fileName;
      private string filePath;
		
      /// <summary>
      /// ReadFile replaces this whole collection, so any reference taken before a ReadFile call
      /// still points to the old one.
      /// </summary>
      public Sections sections;

      public Config (string fileName, string filePath) 
      {
         this.filePath = filePath;
         this.fileName = Path.Combine(this.filePath, fileName);
         this.sections = new Sections();
      }

      /// <summary>
      /// Resolves the name against the folder of the running executable, so config.xml ends up
      /// beside the program and not in the current working directory.
      /// </summary>
      public Config (string fileName) :
         this (fileName, System.Windows.Forms.Application.StartupPath)
      {
      }

      public Config () :
         this ("config.xml")
      {
      }

      /// <summary>
      /// Returns false when at least one registered setting was absent or empty in the file. That
      /// case is not an error: the setting simply gets its default. Only registered settings are
      /// read, so extra elements in the file are ignored.
      /// </summary>
      public bool Load()
      {
         bool configOK = true;
         XmlDocument xmlDocument = new XmlDocument();           
         // An IOException, which includes a missing file, leads to a fresh save of the current
         // values and a second load. If that also fails, the error is thrown with the first
         // exception as its inner exception.
         try                                                   
         {
            xmlDocument.Load(fileName);
         }
         catch (IOException eFile) {
            // write the current settings to a new file and load it
            try 
            {
               Save();
               xmlDocument.Load(fileName);
            }
            catch (IOException e) {
               throw new IOException("Die Konfigurationsdatei '" + fileName + "' konnte nicht geladen und/oder erstellt werden: " + e.Message, eFile);
            }
         }
         catch (XmlException e)
         {
            throw new XmlException("Fehler beim Laden der Konfigurationsdatei '" + fileName + "': " + e.Message, e);
         }

         foreach (Section section in sections.Values)
         {
            foreach (Setting setting in section.settings.Values) {
               // The XPath takes the first matching element; for example, section db and setting
               // host read /config/db/host.
               XmlNode nodeXML = xmlDocument.SelectSingleNode("/config/" + section.name + "/" + setting.name);
               // An empty element counts as missing, so <host></host> yields the default and makes
               // the result false.
               if ( nodeXML  != null  &&  nodeXML.InnerText.Length > 0) {
                  setting.value = nodeXML.InnerText;
                  setting.wasInFile = true;
               } else {
                  setting.value = setting.defaultValue; // if not set use default value
                  setting.wasInFile = false;            // mark it as not present in the file
                  configOK = false;
               }
            }
         }

         return configOK;
      }

      // Save Config Settings to xml-file
      public void Save()
      {
         XmlDocument xmlDocument = new XmlDocument();

		   // Each save starts from the same declaration and an empty root, so the file mirrors
		   // memory exactly and anything found only in the old file is dropped.
		   xmlDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?><config></config>");
         
         foreach (Section section in sections.Values)
         {
            XmlElement xmlSection = xmlDocument.CreateElement(section.name);
            xmlDocument.DocumentElement.AppendChild(xmlSection);

            foreach (Setting setting in section.settings.Values)
            {
               XmlElement xmlSetting = xmlDocument.CreateElement(setting.name);
               xmlSetting.InnerText = setting.value;
               xmlSection.AppendChild(xmlSetting);
            }
         }

         // Access errors are rewrapped as IOException, so callers such as buttonOK_Click only need
         // to catch IOException and XmlException.
         try 
         {
            xmlDocument.Save(fileName);
         }
         catch (IOException e)
         {
            throw new IOException("Fehler beim Speichern der Konfigurationsdatei '" + fileName + "': " + e.Message);
         }
         catch (UnauthorizedAccessException e)
         {
            throw new IOException("Fehler beim Speichern der Konfigurationsdatei '" + fileName + "': " + e.Message, e);
         }
         catch (XmlException e)
         {
            throw new XmlException("Fehler beim Speichern der Konfigurationsdatei '" + fileName + "': " + e.Message, e);
         }
      }

      public string FileName  {
         get { return fileName; } 
      }

      public string FilePath  {
         get { return filePath; } 
      }

      public void ShowConfigForm()
      {
         new ConfigForm(this).ShowDialog();
      }

      public override string ToString() 
      {
         return FileName; 
      }

      /// <summary>
      /// Builds the sections from whatever the file contains instead of from registered
      /// definitions. Each child of config becomes a section, and each of its children becomes a
      /// setting whose value and default are both the element text. Settings made here keep
      /// wasInFile false, since only Load sets it.
      /// </summary>
      public void ReadFile()
      {
         XmlDocument xmlDocument = new XmlDocument(); 

         try 
         {
            xmlDocument.Load(fileName);
         }
         catch (IOException e)
         {
            throw new IOException("Die Konfigurationsdatei '" + fileName + "' konnte nicht geladen werden:\n" + e.Message, e);
         }
         catch (XmlException e)
         {
            throw new XmlException("XML-Fehler beim Laden der Konfigurationsdatei:\n" + fileName + "\n" + e.Message, e);
         }
         
         this.sections = new Sections();
         foreach (XmlNode xmlSection in xmlDocument.SelectSingleNode("config").SelectNodes("*"))
         {
            // A repeated section or setting element name makes Add throw, because that dictionary
            // key already exists.
            this.sections.Add(xmlSection.Name);
            foreach (XmlNode xmlSetting in xmlDocument.SelectSingleNode("/config/" + xmlSection.Name).SelectNodes("*")) {
               this.sections[xmlSection.Name].settings.Add(xmlSetting.Name, xmlSetting.InnerText);
            }
         }
      }

      /// <summary>
      /// Lists every setting whose wasInFile is false, one per line as section/setting, and throws
      /// a plain Exception naming them and the file. For example, missing db/host and db/port give
      /// a message with both lines. When nothing is listed it returns true, so it never returns
      /// false.
      /// </summary>
      public bool CheckConfig() 
      {
         StringBuilder unsetName = new StringBuilder();
         foreach (Section section in sections.Values)
         {
            foreach (Setting setting in section.settings.Values)
            {
               if (!setting.wasInFile) {
                  unsetName.Append(section.name + "/" + setting.name + "\n");
               }
            }
         }
 
         if (unsetName.Length > 0) {
            throw new Exception("Werte nicht definiert für folgende Felder:\n" + unsetName + "\nin Datei:\n" + this.FileName);
         }

         return true;
      }

   }

      // Config-GUI
      public class ConfigForm : System.Windows.Forms.Form 
      {

      private System.ComponentModel.IContainer components;
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

      private System.Windows.Forms.Button buttonOK;
      private System.Windows.Forms.Button buttonCancel;
      private System.Windows.Forms.TreeView treeViewConfig;
      private System.Windows.Forms.Label labelKey;
      private System.Windows.Forms.TextBox textBoxValue;

      /// <summary>
      /// The Config that the caller passed in, edited in place.
      /// </summary>
      private Config cfg;

		// NOTE: The following procedure is required by the Windows Form Designer. It can be modified using the Windows Form Designer. Do not modify it using the code editor.
		private void InitializeComponent() {
			this.buttonOK = new System.Windows.Forms.Button();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.treeViewConfig = new System.Windows.Forms.TreeView();
         this.labelKey = new System.Windows.Forms.Label();
         this.textBoxValue = new System.Windows.Forms.TextBox();
         this.SuspendLayout();
         // buttonOK
			this.buttonOK.Enabled = false;
			this.buttonOK.Location = new System.Drawing.Point(86, 284);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "Speichern";
	      this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
         // buttonCancel
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(184, 284);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Abbrechen";
	      this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
         // treeViewConfig
			this.treeViewConfig.Location = new System.Drawing.Point(48, 17);
			this.treeViewConfig.Name = "treeViewConfig";
			this.treeViewConfig.Size = new System.Drawing.Size(245, 209);
			this.treeViewConfig.TabIndex = 2;
			this.treeViewConfig.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewConfig_AfterSelect);
         // labelKey
			this.labelKey.AutoSize = true;
			this.labelKey.Enabled = false;
			this.labelKey.Location = new System.Drawing.Point(45, 245);
			this.labelKey.Name = "labelKey";
			this.labelKey.Size = new System.Drawing.Size(52, 13);
			this.labelKey.TabIndex = 3;
			this.labelKey.Text = "Schlüssel";
         // textBoxValue
			this.textBoxValue.Enabled = false;
			this.textBoxValue.Location = new System.Drawing.Point(142, 243);
			this.textBoxValue.Name = "textBoxValue";
			this.textBoxValue.Size = new System.Drawing.Size(151, 20);
			this.textBoxValue.TabIndex = 4;
			this.textBoxValue.Text = "Wert";
			this.textBoxValue.TextChanged += new System.EventHandler(this.textBoxValue_TextChanged);
         // ConfigForm
         this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(346, 320);
			this.Controls.Add(this.textBoxValue);
			this.Controls.Add(this.labelKey);
			this.Controls.Add(this.treeViewConfig);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Name = "ConfigForm";
			this.Text = "Ändern der Konfguration";
			this.Load += new System.EventHandler(this.ConfigForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}


      public ConfigForm(Config cfg)
      {
         InitializeComponent();
         this.cfg = cfg;
      }

      /// <summary>
      /// Edits made before cancelling stay in cfg, because TextChanged writes each change straight
      /// into the shared setting.
      /// </summary>
      private void buttonCancel_Click(object sender, EventArgs e)
      {
         Close();
      }

      /// <summary>
      /// Writes all of cfg to disk and disables the button until the next edit. A failure is shown
      /// in a message box and leaves the button enabled.
      /// </summary>
      private void buttonOK_Click(object sender, EventArgs e)
      {
         try {
            cfg.Save();
            this.buttonOK.Enabled = false;
            System.Windows.Forms.MessageBox.Show("Konfiguration gespeichert in Datei:\n" + cfg.FileName);
         }
         catch (IOException ex) {
            System.Windows.Forms.MessageBox.Show(ex.Message);
         }
         catch (XmlException ex) {
            System.Windows.Forms.MessageBox.Show(ex.Message);
         }
      }

      /// <summary>
      /// Sections become root nodes and their settings become child nodes. Each node's Name holds
      /// the dictionary key that the handlers below use for lookups.
      /// </summary>
      private void ConfigForm_Load(object sender, EventArgs e)
      {
         treeViewConfig.Nodes.Clear();
         System.Windows.Forms.TreeNode nodeSection;
         System.Windows.Forms.TreeNode nodeSetting;

         foreach (Section s in cfg.sections.Values) {
            nodeSection = new System.Windows.Forms.TreeNode(s.name);
            nodeSection.Name = s.name;
            treeViewConfig.Nodes.Add(nodeSection);
            
            foreach (Setting st in s.settings.Values) {
               nodeSetting = new System.Windows.Forms.TreeNode(st.name);
               nodeSetting.Name = st.name;
               nodeSection.Nodes.Add(nodeSetting);
            }
         }
      }

      private void treeViewConfig_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
      {
         // Level 0 is a section, which has no value, so the editor is disabled and a click toggles
         // expansion. Deeper nodes are settings, found through their parent's Name.
         switch (e.Node.Level) {
            
            case 0:
               this.labelKey.Enabled = false;
               this.textBoxValue.Enabled = false;
               if (e.Node.IsExpanded) {
                  e.Node.Collapse();
               } else {
                  e.Node.Expand();
               }

               break;

            default:
               this.labelKey.Enabled = true;
               this.textBoxValue.Enabled = true;
               this.labelKey.Text = e.Node.Name;
               // Setting this text raises TextChanged, but the text then equals the stored value,
               // so nothing is marked as changed.
               this.textBoxValue.Text = cfg.sections[e.Node.Parent.Name].settings[e.Node.Name].value;
               break;
         }
      }

      private void textBoxValue_TextChanged(object sender, EventArgs e)
      {
         // Assumes a setting node is selected: the handler is attached only after the designer
         // sets the initial text, and the box is enabled only for setting nodes.
         string _confKey = treeViewConfig.SelectedNode.Name;
         string _confSection = treeViewConfig.SelectedNode.Parent.Name;

         // Only a real difference marks the form as changed and writes the new text into the
         // shared setting.
         if (textBoxValue.Text != cfg.sections[_confSection].settings[_confKey].value ) {
            this.buttonOK.Enabled = true;
            cfg.sections[_confSection].settings[_confKey].value = textBoxValue.Text;
         }
      }

      } // public class form

}
