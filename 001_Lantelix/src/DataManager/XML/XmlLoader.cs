/*
 * Loads an XML settings file and reads values from it by slash-separated element paths relative to
 * a root node. Load sets the file name, document and root. GetNode and GetNodes walk a path one
 * segment at a time and take the first match at each step. GetValues builds on GetNode to read
 * attributes or element text, with an optional default. A loader built from another one shares its
 * XmlDocument but starts from another node.
 */
#region Using Directives
using System;
using System.IO;
using System.Xml;
#endregion

namespace Lantelix.DataManager.XML
{
    public class XmlLoader
    {

        protected string sFileName;
        protected XmlDocument xDoc;

        private XmlNode _root = null;

        public XmlLoader()
        { }

        public XmlLoader(string fileName)
        {
            Load(fileName);
        }

        /// <summary>
        /// The document is shared, not copied, so elements created through either loader appear in
        /// both; sFileName stays null here, so Load() with no argument has no file to reload.
        /// </summary>
        public XmlLoader(XmlLoader doc, XmlNode root)
        {
            xDoc = doc.xDoc;
            _root = root;
        }


        public void Load()
        {
            Load(sFileName);
        }

        public void Load(string fileName)
        {
            Load(fileName, null);
        }

        public void Load(string fileName, string racine)
        {

            try
            {
                XmlDocument xDocBase = new XmlDocument();
                // With no resolver, external resources such as a referenced DTD are not fetched
                // while loading.
                xDocBase.XmlResolver = null;

                FileInfo file = new FileInfo(fileName);

                sFileName = file.FullName;

                if (!file.Exists)
                {
                    // A missing file with a root name given is first written holding only the XML
                    // declaration and an empty root element, e.g. "<config></config>", and is then
                    // loaded normally.
                    if (racine != null)
                    {
                        DataString m_file = new DataString("<?xml version=\"1.0\" encoding=\"iso-8859-1\" ?>" +
                        Environment.NewLine + "<" + racine +
                        "></" + racine + ">" + Environment.NewLine);
                        m_file.EcrireFichier(sFileName);
                    }
                    else
                    {
                        // Thrown inside the try, so it is caught below and wrapped again; the
                        // caller always gets the outer FileLoadException.
                        throw new FileLoadException("Fichier de configuration introuvable <" + Path.GetFileName(fileName) + ">");
                    }
                }

                xDocBase.Load(sFileName);

                // sFileName is already set, but xDoc and the root change only after a successful
                // load; a failed load keeps the previous document.
                xDoc = xDocBase;
                _root = xDoc.DocumentElement;

            }

            catch (Exception e)
            {
                throw new FileLoadException("Impossible de charger le fichier de configuration <" + Path.GetFileName(fileName) + ">", e);
            }
        }

        public XmlNode Root
        {
            get { return _root; }
            protected set
            {
                _root = value;
            }
        }

        /// <summary>
        /// Chemin Xml. Attention, fonction lente
        /// </summary>
        public string XmlPath
        {
            get
            {
                // Walks up to the document node, whose Name is "#document", so a root element
                // <config> gives "#document/config".
                string path = _root.Name;
                XmlNode node = _root;

                while ((node = node.ParentNode) != null)
                { path = node.Name + "/" + path; }

                return path;
            }
        }

        public string GetValue(string Nodes, string Key, string defaut)
        {
            return GetValue(Nodes, Key, defaut, false);
        }

        /// <summary>
        /// Without a default, a missing node or value throws an Exception instead of returning
        /// null.
        /// </summary>
        public string GetValue(string Nodes, string Key)
        {
            return GetValue(Nodes, Key, null, true);

        }

        public int GetValue(string Nodes, string Key, int defaut)
        {
            int m_retour;
            // The default is passed as text, so a miss and an unparsable value both return defaut;
            // e.g. "abc" read with default 5 gives 5.
            if (!int.TryParse(GetValue(Nodes, Key, defaut.ToString(), false), out m_retour))
            {
                return defaut;
            }
            else { return m_retour; }
        }

        public bool GetValue(string Nodes, string Key, bool defaut)
        {
            bool m_retour;
            if (!bool.TryParse(GetValue(Nodes, Key, defaut.ToString(), false), out m_retour))
            {
                return defaut;
            }
            else { return m_retour; }
        }

        public char GetValue(string Nodes, string Key, char defaut)
        {
            char m_retour;
            // char.TryParse accepts exactly one character, so a longer value such as "ab" falls
            // back to the default.
            if (!char.TryParse(GetValue(Nodes, Key, defaut.ToString(), false), out m_retour))
            {
                return defaut;
            }
            else { return m_retour; }
        }


        private string GetValue(string Nodes, string Key, string defaut, bool exception)
        {
            // Only the first entry of the result is kept, so when several child elements match,
            // the first one's value is returned.
            return (GetValues(Nodes, Key, new string[] { defaut }, exception))[0];
        }

        public string[] GetValues(string Nodes, string Key, string[] defaut)
        {
            return GetValues(Nodes, Key, defaut, false);
        }

        public string[] GetValues(string Nodes, string Key)
        {
            return GetValues(Nodes, Key, null, true);
        }

        protected string[] GetValues(string Nodes, string Key, string[] defaut, bool exception)
        {

            try
            {
                // Lookup order: the node at Nodes, which is never created here; then an attribute
                // named Key on it; then the child elements that Key selects as an XPath
                // expression.
                XmlNode nd = GetNode(Nodes,false);
                if (nd == null)
                {
                    if (exception)
                    {
                        // Like every throw in this try, this one is caught below and replaced by
                        // the "Nodes/Key" message.
                        throw new Exception("XML: Element non trouvé: " + Nodes);
                    }
                    return defaut;
                }

                if (nd.Attributes[Key] != null)
                {
                    // E.g. <root><db host="srv"/></root> read with GetValue("db", "host") returns
                    // "srv".
                    return new string[] { nd.Attributes[Key].Value };
                }

                XmlNodeList lst = nd.SelectNodes(Key);
                if (lst != null && lst.Count > 0)
                {
                    nd = lst[0];
                }
                else
                {
                    if (exception)
                    {
                        throw new Exception("XML: Element non trouvé: " + Nodes + "/" + Key);
                    }
                    return defaut;

                }

                // Each of several matches gives one value, its first attribute's value or else its
                // trimmed inner text; <paths><p>a</p><p>b</p></paths> read with ("paths", "p")
                // returns {"a", "b"}.
                if (lst.Count > 1)
                {
                    string[] elems = new string[lst.Count];
                    for (int i = 0; i < lst.Count; i++)
                    {
                        if (lst[i].Attributes.Count > 0)
                            elems[i] = lst[i].Attributes[0].Value.Trim();
                        else
                            elems[i] = lst[i].InnerText.Trim();
                    }
                    return elems;
                }

                // A single match that has attributes returns the values of all of them, untrimmed,
                // in document order.
                if (nd.Attributes.Count > 0)
                {
                    string[] elems = new string[nd.Attributes.Count];
                    for (int i = 0; i < elems.Length; i++)
                    {
                        elems[i] = nd.Attributes[i].Value;
                    }
                    return elems;
                }

                if (nd.ChildNodes.Count > 0)
                {
                    // lst holds one node here, so the result has one entry. When the first child
                    // is an element its Value is null, and the catch below treats the resulting
                    // exception as not found.
                    if ((nd.ChildNodes[0].Value.Trim() != "") && (nd.ChildNodes[0].Value != null))
                    {
                        string[] elems = new string[lst.Count];
                        for (int i = 0; i < elems.Length; i++)
                        {
                            if (lst[i].ChildNodes.Count > 0)
                            {
                                elems[i] = lst[i].ChildNodes[0].Value.Trim();
                            }
                            else
                                elems[i] = "";
                        }
                        return elems;
                    }
                }

                if (exception)
                {
                    throw new Exception("XML: Element non trouvé: " + Nodes + "/" + Key);
                }

                return defaut;

            }
            catch (Exception)
            {
                if (exception)
                {
                    throw new Exception("XML: Element non trouvé: " + Nodes + "/" + Key);
                }

                return defaut;
            }
        }

        public XmlNode GetNode(string Nodes)
        {
            return GetNode(_root, Nodes, false);
        }

        public XmlNode GetNode(string Nodes, bool create)
        {
            return GetNode(_root, Nodes, create);
        }

        public XmlNode GetNode(XmlNode StartingNode, string RelativeNode, bool create)
        {
            if (StartingNode == null)
            {
                StartingNode = _root;
            }

            if (RelativeNode == null || RelativeNode == "")
                return StartingNode;

            // Each segment is run by SelectNodes as an XPath expression relative to the current
            // node and only its first match is followed, so "a/b" reaches the first <b> of the
            // first <a>.
            string[] Nodes = RelativeNode.Split('/');
            XmlNode nd = StartingNode;

            for (int i = 0; i < Nodes.Length; i++)
            {
                XmlNodeList nds = nd.SelectNodes(Nodes[i]);
                if (nds != null && nds.Count > 0)
                {
                    nd = nds[0];
                }
                else
                    if (create)
                    {
                        // The segment text becomes the element name, so with create the path must
                        // consist of plain element names; CreateElement throws XmlException on a
                        // name such as "a[1]".
                        XmlNode test = xDoc.CreateElement(Nodes[i]);
                        nd.AppendChild(test);
                        nd = test;
                    }
                    else
                    {
                        return null;
                    }
            }
            return nd;
        }

        public XmlNodeList GetNodes(string RelativeNode)
        {
            return GetNodes(null, RelativeNode);
        }

        public XmlNodeList GetNodes(XmlNode StartingNode, string RelativeNode)
        {
            if (StartingNode == null)
            {
                StartingNode = _root;
            }

            // Unlike GetNode, an empty path returns null here rather than the starting node.
            if (RelativeNode == null || RelativeNode == "")
                return null;

            string[] Nodes = RelativeNode.Split('/');
            XmlNode nd = StartingNode;
            XmlNodeList nds = null;

            for (int i = 0; i < Nodes.Length; i++)
            {
                nds = nd.SelectNodes(Nodes[i]);
                if (nds != null && nds.Count > 0)
                {
                    nd = nds[0];
                }
                else
                {
                    return null;
                }
            }

            // Only the last segment's matches are returned, and earlier segments follow their
            // first match, so "a/b" gives the <b> children of the first <a> only.
            return nds;
        }


        public string GetValue(XmlNode node, string key)
        {
            return GetValue(node, key, false, "");
        }

        public string GetValue(XmlNode node, string key, bool create, string defaut_value)
        {
            XmlNode app = GetNode(node, key, create);

            if (app == null)
            {
                // A missing node without create returns null, not the default.
                return null;
            }

            if (app.InnerText == null || app.InnerText == "")
            {
                // The default is written into the document itself, so later reads of this node
                // return it as the stored value.
                app.InnerText = defaut_value;
            }

            return app.InnerText;

        }

        public int GetValue(XmlNode node, string key, bool create, int defaut_value)
        {
            // int.Parse throws when the text is not a number, and also when the node is missing,
            // because the string overload then returns null.
            return int.Parse(GetValue(node, key, create, defaut_value.ToString()));
        }

        public XmlNode GetNewElement(string name, string value)
        {
            XmlNode test = xDoc.CreateElement(name);
            // The element belongs to this document but is not attached; the caller must append it
            // to a node.
            test.InnerText = value;
            return test;
        }
    }
}
