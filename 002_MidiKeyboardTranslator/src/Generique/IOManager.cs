/*
 * Holds the IODataDevice entries read from an XML element's children, and answers whether any of
 * them matches incoming MIDI data. LoadConfig throws away the current list and rebuilds it node by
 * node. Only MidiButton nodes are accepted, and any other node aborts loading through
 * Config.XmlError. An optional reference entry is passed to each new MidiButtonData when loading
 * and to every entry when saving.
 */
using System;
using System.Collections.Generic;

using Lantelix.DataManager.XML;

using System.Xml;

using MidiKeyboardTranslator;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator.Generique
{
	public class IOManager
	{
		#region "Attribut"
		private List<IODataDevice> iolist = new List<IODataDevice>();
		#endregion

		#region "Class"
		public List<IODataDevice> IoList
		{
			get { return iolist; }
			set { iolist = value; }
		}
		#endregion

		#region "Constructeur"
		public IOManager()
		{
		}
		#endregion

		#region "Action général"
		public virtual void LoadConfig(XmlLoader xml)
		{
			LoadConfig(null, xml);
		}
		public virtual void LoadConfig(IODataDevice reference, XmlLoader xml)
		{
			// Cleared first, so if a later node throws, the list keeps only the entries loaded
			// before that node.
			iolist.Clear();

			XmlNodeList nodes = xml.Root.ChildNodes;
			IODataDevice data;
			foreach (XmlNode node in nodes)
			{
				EIOType type = IOType.getIOType(node);
			
				switch (type)
				{
					case EIOType.MidiButton:
						data = new MidiButtonData();
						// The reference is used as the base only when it is a MidiButtonData.
						// Otherwise the entry loads from its own node alone.
						if (reference != null && reference is MidiButtonData)
						{
							data.LoadConfig((MidiButtonData)reference, new XmlLoader(xml, node));
						}
						else
						{
							data.LoadConfig(new XmlLoader(xml, node));
						}
						break;
					default:
						data = null;
						// XmlError throws, so the rest of the nodes are not read.
						Config.XmlError(xml, node, "Element inconnue");
						break;
				}

				if (data != null) { iolist.Add(data); }
			
			}

			
		}

		public virtual void SaveConfig(XmlNode xml_io, XmlDocument xdoc)
		{
			SaveConfig(null, xml_io, xdoc);
		}
		public virtual void SaveConfig(IODataDevice reference, XmlNode xml_io, XmlDocument xdoc)
		{
			foreach (IODataDevice data in IoList)
			{
				// The as cast gives null when the reference is missing or of another type, so
				// every entry then saves without a base.
				data.SaveConfig(reference as MidiButtonData, xml_io, xdoc);
			}
		}

		/// <summary>
		/// Returns on the first entry that matches, and returns false for an empty list.
		/// </summary>
		public virtual bool Match(MidiData Data)
		{
			foreach(IODataDevice data in iolist)
			{
				if(data.Match(Data))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
