/*
 * Xunit facts that drive each Lantelix job through its public members and pin what comes back.
 * They cover XmlLoader reading, defaulting and creating nodes and files, and TempFile handing out
 * and clearing files per owner, also across garbage collection and beside a second running
 * process. They also cover NonUniqueSortedList ordering, BasicTree, command-line argument items,
 * and Translation picking a culture and walking a form's control tree. Settings writes the given
 * XML to a fresh temporary file and opens it, so each XmlLoader fact starts from its own document.
 * English_French builds one two-language Translation that Translated applies to a small form, so
 * the translation facts share one key set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Lantelix.DataManager;
using Lantelix.DataManager.CommandLine;
using Lantelix.DataManager.XML;
using Lantelix.Translation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A language translator as a library user writes one, its keys given to the constructor.
    /// </summary>
    class Language : ALangageTranslation
    {
        readonly string culture;

        /// <summary>
        /// keysAndTexts alternates key and text, so ("a.b", "1") adds key a.b with text 1; an odd
        /// count makes keysAndTexts[i + 1] throw IndexOutOfRangeException.
        /// </summary>
        public Language(string culture, params string[] keysAndTexts)
        {
            this.culture = culture;
            for (int i = 0; i < keysAndTexts.Length; i += 2)
                Add(keysAndTexts[i], keysAndTexts[i + 1]);
        }

        public override string Culture { get { return culture; } }

        /// <summary>
        /// Empty, because the constructor has already added every key.
        /// </summary>
        public override void InitTranlation() { }
    }

    /// <summary>
    /// Lantelix's jobs and the rules they rest on.
    /// </summary>
    public class LantelixJobs
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file, WriteAllText replaces its content, and the
        /// string constructor loads it at once.
        /// </summary>
        static XmlLoader Settings(string xml)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            return new XmlLoader(file);
        }

        [Fact]
        public void XmlLoaderReadsValues()
        {
            // The port, debug and sep defaults are int, bool and char, so the attribute text is
            // converted to the default's type: "12" comes back as 12.
            XmlLoader xml = Settings("<config><db host=\"srv\" port=\"12\" debug=\"true\" sep=\"x\"/>" +
                "<paths><p>a</p><p> b </p></paths><name> text </name><pair x=\"1\" y=\"2\"/></config>");
            Assert.Equal("srv", xml.GetValue("db", "host"));
            Assert.Equal(12, xml.GetValue("db", "port", 0));
            Assert.True(xml.GetValue("db", "debug", false));
            Assert.Equal('x', xml.GetValue("db", "sep", ';'));
            // Element values come back trimmed, so " b " reads as "b".
            Assert.Equal(new[] { "a", "b" }, xml.GetValues("paths", "p"));
            // An empty section reads a direct child of the root, again trimmed.
            Assert.Equal("text", xml.GetValue("", "name"));
            // GetValues on an element with attributes returns the attribute values in document
            // order.
            Assert.Equal(new[] { "1", "2" }, xml.GetValues("", "pair"));
        }

        [Fact]
        public void XmlLoaderFallsBackOrThrowsOnMissingOrBadValues()
        {
            // Each value here is present but unusable, or absent, to show the fallback and the
            // throw side by side.
            XmlLoader xml = Settings("<config><db port=\"abc\" sep=\"ab\"/><name><child/></name></config>");
            Assert.Equal("none", xml.GetValue("db", "host", "none"));
            // "abc" is not an int, so the default 5 comes back instead of an exception.
            Assert.Equal(5, xml.GetValue("db", "port", 5));
            // "ab" holds two characters, so it is not a char and ';' is returned.
            Assert.Equal(';', xml.GetValue("db", "sep", ';'));
            Assert.Equal("x", xml.GetValue("missing", "host", "x"));
            // Without a default, a missing value throws a plain Exception whose message names
            // section/key.
            Assert.Equal("XML: Element non trouvé: db/host", Assert.Throws<Exception>(() => xml.GetValue("db", "host")).Message);
            Assert.Equal("XML: Element non trouvé: missing/host", Assert.Throws<Exception>(() => xml.GetValues("missing", "host")).Message);
            // name holds a child element rather than text, so reading it as a value throws.
            Assert.Throws<Exception>(() => xml.GetValue("", "name"));
        }

        [Fact]
        public void XmlLoaderFindsAndCreatesNodes()
        {
            XmlLoader xml = Settings("<config><a><b>1</b><b>2</b></a><a><b>3</b></a></config>");
            // GetNode returns the first match only.
            Assert.Equal("1", xml.GetNode("a/b").InnerText);
            // Only the b nodes under the first a are listed; the 3 under the second a is left out.
            Assert.Equal(new[] { "1", "2" }, xml.GetNodes("a/b").Cast<XmlNode>().Select(n => n.InnerText));
            // A missing path gives null, not an empty list, from both GetNode and GetNodes.
            Assert.Null(xml.GetNode("a/c"));
            Assert.Null(xml.GetNodes("a/c"));
            Assert.Null(xml.GetNodes(""));
            // An empty path in GetNode means the root element itself.
            Assert.Same(xml.Root, xml.GetNode(""));

            // With create set, the missing c and d are built under the first a.
            XmlNode created = xml.GetNode("a/c/d", true);
            // XmlPath names every node from the document down to the one the loader is rooted at.
            Assert.Equal("#document/config/a/c/d", new XmlLoader(xml, created).XmlPath);
            Assert.Equal("7", xml.GetValue(null, "a/c/d", false, "7"));
            // Reading d with default 9 gives 7, so the previous call left "7" in the empty d node.
            Assert.Equal(7, xml.GetValue(null, "a/c/d", false, 9));
            Assert.Null(xml.GetValue(xml.Root, "a/e"));
            Assert.Equal("", xml.GetValue(xml.Root, "a/e", true, ""));
            // "f[1]" is not a valid element name, so creating it throws XmlException.
            Assert.Throws<XmlException>(() => xml.GetNode("f[1]", true));
        }

        [Fact]
        public void XmlLoaderCreatesAMissingFileWithItsRoot()
        {
            // A new GUID name, so the file surely does not exist before Load.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            XmlLoader xml = new XmlLoader();
            xml.Load(file, "config");
            Assert.Equal("config", xml.Root.Name);
            // The root is written as an open and close tag on the second line of the new file.
            Assert.Equal("<config></config>", File.ReadAllLines(file)[1]);
        }

        [Fact]
        public void XmlLoaderRefusesAMissingOrMalformedFileAndKeepsItsDocument()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            // The constructor does not create a missing file: the error is a FileLoadException
            // wrapping another FileLoadException, and no file appears.
            Assert.IsType<FileLoadException>(Assert.Throws<FileLoadException>(() => new XmlLoader(missing)).InnerException);
            Assert.False(File.Exists(missing));

            XmlLoader xml = Settings("<config><db host=\"srv\"/></config>");
            // The same path now gets an unclosed root, so the file exists but is malformed.
            File.WriteAllText(missing, "<config>");
            Assert.IsType<XmlException>(Assert.Throws<FileLoadException>(() => xml.Load(missing)).InnerException);
            // A failed Load leaves the document loaded before it readable.
            Assert.Equal("srv", xml.GetValue("db", "host"));
        }

        [Fact]
        public void TempFilesAreHandedOutAndDeletedPerOwner()
        {
            TempFileOwner owner = new TempFileOwner(new object());
            // setTempDir returns the owner's folder, created under the shared TempFile folder.
            string dir = owner.setTempDir("work");
            Assert.StartsWith(TempFile.getTempDir(), dir);
            // The subfolder and name are kept as given, and the subfolder is created.
            string first = owner.getNewTempFile(), second = owner.getNewTempFile("img", "b.png");
            Assert.Equal(Path.Combine(dir, "img", "b.png"), second);
            Assert.True(Directory.Exists(owner.getTempDir("img")));
            object other = new object();
            // third and added belong to another owner through the static members.
            string third = TempFile.getNewTempFile(other);
            string added = TempFile.addTempFile(other, Path.GetTempFileName());
            foreach (string file in new[] { first, second, third })
                File.WriteAllText(file, "x");

            Assert.True(owner.Delete(first));
            Assert.False(File.Exists(first));
            // Delete answers false for a file already deleted and for a file of another owner.
            Assert.False(owner.Delete(first));
            Assert.False(owner.Delete(third));
            // Clear on an owner removes only that owner's files, so third survives.
            owner.Clear();
            Assert.False(File.Exists(second));
            Assert.True(File.Exists(third));

            Assert.True(TempFile.Delete(added));
            // The static Clear removes what is left and the owner's folder too.
            TempFile.Clear();
            Assert.False(File.Exists(third));
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void TempFileClearKeepsTheFolderOfAnotherRunningCopy()
        {
            // A second process under this one's name, as a second copy of the program would be.
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), Process.GetCurrentProcess().ProcessName);
            // A copy of /bin/sleep renamed to this process's name looks like a second copy of this
            // program in the process list, so this fact needs a system that has /bin/sleep.
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy("/bin/sleep", copy);
            string others = Path.Combine(TempFile.getTempDir("other"), "file");
            File.WriteAllText(others, "x");
            // The argument 30 keeps the copy alive for 30 seconds, long enough for Clear to see
            // it.
            using (Process other = Process.Start(copy, "30"))
            {
                TempFile.Clear();
                // Killed inside the using block so the process ends before its handle is released.
                other.Kill();
            }
            Assert.True(File.Exists(others));
        }

        [Fact]
        public void TempFileOwnersAreFinalizedWhileOthersAddFiles()
        {
            object owner = new object();
            for (int round = 0; round < 20; round++)
            {
                // Each owner is dropped at once, so GC.Collect below can reclaim it while later
                // rounds keep adding files under another owner; the fact passes as long as no call
                // throws.
                for (int i = 0; i < 2000; i++)
                    new TempFileOwner(new object()).addTempFile("x" + i);
                GC.Collect();
                for (int i = 0; i < 2000; i++)
                    TempFile.addTempFile(owner, "y" + i);
            }
            // Clears the 2000 names added again in each round.
            TempFile.Clear(owner);
        }

        [Fact]
        public void SortedListKeepsSeveralValuesPerKeyInKeyOrder()
        {
            NonUniqueSortedList<int, string> list = new NonUniqueSortedList<int, string>();
            list.Add(5, "first five");
            list.Add(2, "two");
            list.Add(5, "second five");
            list.Add(new KeyValuePair<int, string>(7, "seven"));
            // Values come out by key, and the two values under 5 keep the order they were added.
            Assert.Equal(new[] { "two", "first five", "second five", "seven" }, list.ToArray());
            // Index 2 is "second five", so its key is 5.
            Assert.Equal(5, list.get_key(2));
            Assert.Equal("second five", list[2]);
            Assert.True(list.Contains(new KeyValuePair<int, string>(5, "second five")));
            // Contains checks key and value together: "seven" is held, but not under 2.
            Assert.False(list.Contains(new KeyValuePair<int, string>(2, "seven")));
            Assert.True(list.Contains_key(7));
            Assert.True(list.Contains_value("two"));

            Assert.True(list.Remove(5, "first five"));
            // The pair was removed once, so the second removal finds nothing.
            Assert.False(list.Remove(5, "first five"));
            Assert.Equal(new[] { "two", "second five", "seven" }, list.ToArray());
            list.Add(1, "one");
            // Remove_key drops every value under the key and answers false once none is left.
            Assert.True(list.Remove_key(5));
            Assert.False(list.Remove_key(5));
            Assert.Equal(new[] { "one", "two", "seven" }, list.ToArray());
            // One past the end, index 3 of size 3, throws InvalidOperationException with this
            // message.
            Assert.Equal("Index en dehors de la plage (Index=3; Taille=3)",
                Assert.Throws<InvalidOperationException>(() => list.get_pair(3)).Message);

            // After Clear the list takes new pairs as a new one would.
            list.Clear();
            list.Add(9, "nine");
            Assert.Equal(new[] { "nine" }, list.ToArray());
        }

        [Fact]
        public void TreeHoldsDistinctValuesIndexedByValue()
        {
            BasicTree<string> tree = new BasicTree<string>();
            // A tree with no children reports isHeap as true.
            Assert.True(tree.isHeap);
            tree.Add("music");
            // Adding a value already held is ignored, so Count stays at 2.
            tree.Add("music");
            tree.Add("video");
            tree["music"].Add("midi");
            Assert.Equal(2, tree.Count);
            Assert.True(tree.Contain("video"));
            // Contain looks at direct children only, so midi under music is not found.
            Assert.False(tree.Contain("midi"));
            Assert.Equal("midi", tree["music"]["midi"].Value);
            Assert.True(tree["video"].isHeap);
            // Indexing by a value that is not a direct child throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => tree["midi"]);
        }

        [Fact]
        public void ArgumentItemsHoldValuesAgainstTheirArgument()
        {
            CLArgument input = new CLArgument(), output = new CLArgument();
            // The collection initializers call Add, so each item holds its values against the
            // argument object it was built with.
            CLArgumentItemList items = new CLArgumentItemList { new CLArgumentItem(input) { "a.mid", "b.mid" }, new CLArgumentItem(output) { "c.mid" } };
            // Items are matched by reference to their argument.
            Assert.Equal(new[] { "c.mid" }, items.Single(item => item.Argument == output));
            Assert.Equal(new[] { "a.mid", "b.mid" }, items.Single(item => item.Argument == input));
        }

        /// <summary>
        /// Only English holds Messages.Saved, and French is registered as "FR", so these facts show
        /// both the case rule and the fallback.
        /// </summary>
        static Translation English_French(string userCulture)
        {
            Translation translation = new Translation("en", userCulture);
            translation.Add(new Language("en", "Main.Text", "Settings", "Main.btnSave.Text", "Save",
                "Main.btnSave.ToolTip", "Save the settings", "Messages.Saved", "Saved"));
            translation.Add(new Language("FR", "Main.Text", "Paramètres", "Main.btnSave.Text", "Enregistrer",
                "Main.btnSave.ToolTip", "Enregistre les paramètres"));
            return translation;
        }

        static string[] Translated(ITranslate translation)
        {
            using (Form form = new Form { Name = "Main" })
            using (ToolTip tooltip = new ToolTip())
            {
                Button save = new Button { Name = "btnSave" };
                // The panel around btnSave is a Panel, and the expected key Main.btnSave has no
                // panel in it.
                form.Controls.Add(new Panel { Name = "panel", Controls = { save } });
                translation.TranslateForm(form, tooltip);
                return new[] { form.Text, save.Text, tooltip.GetToolTip(save) };
            }
        }

        [Fact]
        public void TranslationFollowsTheUserCultureThenTheDefault()
        {
            Translation french = English_French("fr-CA");
            // No language matches "fr-CA" exactly, so the "FR" language is taken and Culture
            // reports "fr".
            Assert.Equal("fr", french.Culture);
            Assert.Equal(new[] { "Paramètres", "Enregistrer", "Enregistre les paramètres" }, Translated(french));
            // Path parts are matched without regard to case.
            Assert.Equal("Enregistrer", french.GetString("main", "BTNSAVE", "text"));
            // A key missing from French falls back to the default English.
            Assert.Equal("Saved", french.GetString("Messages", "Saved"));

            Translation german = English_French("de-DE");
            // No German language exists, so every text comes from English.
            Assert.Equal(new[] { "Settings", "Save", "Save the settings" }, Translated(german));
            Assert.Equal("Saved", german.GetString("Messages", "Saved"));

            Translation canadian = English_French("fr-CA");
            canadian.Add(new Language("fr-ca", "Main.Text", "Réglages"));
            // Once a "fr-ca" language is added, it is preferred to "FR" for a "fr-CA" user.
            Assert.Equal("Réglages", canadian.GetString("Main", "Text"));

            // With no language added at all, GetString returns null.
            Assert.Null(new Translation("EN", "de").GetString("Main", "Text"));
            // A second language for a culture already held is refused.
            Assert.Throws<ArgumentException>(() => french.Add(new Language("fr")));
            // Keys that differ only in case are refused, as the lookups ignore case.
            Assert.Throws<ArgumentException>(() => new Language("en", "a.b", "1", "A.B", "2"));
        }

        [Fact]
        public void TranslationKeysFollowTheControlTree()
        {
            // Width keys set another property than Text: "120" becomes 120, while "wide" cannot be
            // converted and makes TranslateForm throw FormatException.
            Language language = new Language("en", "button.text", "Any button", "Main.btnSave.Text", "Save",
                "Main.btnSave.Width", "120", "Main.Box.lblName.Text", "Name", "Main.mnuOpen.Text", "Open",
                "Main.tabFirst.Text", "First", "Main.lblTitle.Width", "wide");
            using (Form form = new Form { Name = "Main" })
            {
                Button save = new Button { Name = "btnSave" };
                Label name = new Label { Name = "lblName" };
                ToolStripMenuItem open = new ToolStripMenuItem { Name = "mnuOpen" };
                TabPage first = new TabPage { Name = "tabFirst" };
                form.Controls.Add(save);
                // Unlike the Panel in Translated, the UserControl's name Box is part of its
                // child's key.
                form.Controls.Add(new UserControl { Name = "Box", Controls = { name } });
                // The menu item's key skips both the unnamed MenuStrip and its parent item
                // mnuFile.
                form.Controls.Add(new MenuStrip { Items = { new ToolStripMenuItem { Name = "mnuFile", DropDownItems = { open } } } });
                form.Controls.Add(new TabControl { TabPages = { first } });
                form.Controls.Add(new Label { Name = "lblTitle" });
                Assert.Throws<FormatException>(() => language.TranslateForm(form));
                // The other controls already hold their texts, so they are translated before the
                // failing Width stops the walk.
                Assert.Equal(new[] { "Save", "Name", "Open", "First" }, new[] { save.Text, name.Text, open.Text, first.Text });
                Assert.Equal(120, save.Width);
            }
        }
    }
}
