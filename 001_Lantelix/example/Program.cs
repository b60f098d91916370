/*
 * Example of the Lantelix library: each of its jobs done once on a settings file and a small form,
 * printing what came back.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Lantelix.DataManager;
using Lantelix.DataManager.CommandLine;
using Lantelix.DataManager.XML;
using Lantelix.Translation;
#endregion

namespace Lantelix.Example
{
    /// <summary>
    /// Traduction anglaise (culture par défaut)
    /// </summary>
    class EnglishTranslation : ALangageTranslation
    {
        public override string Culture { get { return "en"; } }

        public override void InitTranlation()
        {
            Add("SettingsForm.Text", "Settings");
            Add("SettingsForm.btnSave.Text", "Save");
            Add("SettingsForm.btnSave.ToolTip", "Save the settings");
            Add("Messages.Saved", "Settings saved");
        }
    }

    /// <summary>
    /// Traduction française
    /// </summary>
    class FrenchTranslation : ALangageTranslation
    {
        public override string Culture { get { return "fr"; } }

        public override void InitTranlation()
        {
            Add("SettingsForm.Text", "Paramètres");
            Add("SettingsForm.btnSave.Text", "Enregistrer");
            Add("SettingsForm.btnSave.ToolTip", "Enregistre les paramètres");
            Add("Messages.Saved", "Paramètres enregistrés");
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            // XmlLoader: the missing settings file is created with its root, then filled and read
            string settings = Path.Combine(Path.GetTempPath(), "lantelix-example.xml");
            File.Delete(settings);
            XmlLoader xml = new XmlLoader();
            xml.Load(settings, "config");
            XmlNode database = xml.GetNode("database", true), paths = xml.GetNode("paths", true);
            database.AppendChild(xml.GetNewElement("host", "localhost"));
            database.AppendChild(xml.GetNewElement("port", "5432"));
            paths.AppendChild(xml.GetNewElement("p", "in"));
            paths.AppendChild(xml.GetNewElement("p", "out"));
            Console.WriteLine("XmlLoader: " + xml.XmlPath + " host=" + xml.GetValue("database", "host") +
                " port=" + xml.GetValue("database", "port", 0) + " debug=" + xml.GetValue("database", "debug", false) +
                " sep=" + xml.GetValue("database", "sep", ';') + " paths=" + string.Join(",", xml.GetValues("paths", "p")));

            // TempFile / TempFileOwner: files handed out per owner, deleted one by one or all together
            TempFileOwner owner = new TempFileOwner(new object());
            owner.setTempDir("example");
            string first = owner.getNewTempFile();
            string second = owner.getNewTempFile("img", "picture.png");
            File.WriteAllText(first, "1");
            File.WriteAllText(second, "2");
            Console.WriteLine("TempFile: " + first + " " + second + " deleted=" + owner.Delete(first));
            owner.Clear();
            TempFile.Clear();
            Console.WriteLine("TempFile: left=" + File.Exists(first) + "," + File.Exists(second));

            // NonUniqueSortedList: several values under one key, enumerated in key order
            NonUniqueSortedList<int, string> sorted = new NonUniqueSortedList<int, string>();
            sorted.Add(3, "c");
            sorted.Add(1, "a");
            sorted.Add(3, "d");
            sorted.Add(2, "b");
            sorted.Remove(2, "b");
            Console.WriteLine("NonUniqueSortedList: " + string.Join(",", sorted) + " first key=" + sorted.get_key(0) +
                " contains 3=" + sorted.Contains_key(3));

            // BasicTree: a tree of values indexed by value
            BasicTree<string> tree = new BasicTree<string>();
            tree.Add("music");
            tree["music"].Add("midi");
            Console.WriteLine("BasicTree: " + tree["music"]["midi"].Value + " contains music=" + tree.Contain("music"));

            // CLArgumentItem / CLArgumentItemList: values held against their argument
            CLArgument input = new CLArgument();
            CLArgumentItemList items = new CLArgumentItemList();
            CLArgumentItem item = new CLArgumentItem(input);
            item.AddRange(args);
            items.Add(item);
            Console.WriteLine("CLArgumentItem: " + items.Count + " argument, values=" + string.Join(",", items[0]) +
                " same argument=" + (items[0].Argument == input));

            // Translation: a form and its tooltip translated for the user's culture, else the default one
            Translation.Translation translation = new Translation.Translation("en", "fr-CA");
            translation.Add(new EnglishTranslation());
            translation.Add(new FrenchTranslation());
            using (Form form = new Form { Name = "SettingsForm" })
            using (ToolTip tooltip = new ToolTip())
            {
                Button save = new Button { Name = "btnSave" };
                form.Controls.Add(save);
                translation.TranslateForm(form, tooltip);
                Console.WriteLine("Translation: " + translation.Culture + " " + form.Text + " / " + save.Text + " / " +
                    tooltip.GetToolTip(save) + " / " + translation.GetString("Messages", "Saved"));
            }
        }
    }
}
