/*
 * Abstract base for a page of a Device. It holds the page number, a global or local flag, and the
 * parent it belongs to. LoadConfig reads the "num" and "type" attributes of the page element and
 * rejects any other attribute. SpecialFunction handles Reset and Refresh on the page itself and
 * forwards every page-navigation function to the parent Device. Subclasses supply selection,
 * reset, refresh and preview behaviour.
 */
using System;
using System.Xml;

using Lantelix.DataManager.XML;
using MidiKeyboardTranslator.Configuration;

namespace MidiKeyboardTranslator
{
	public abstract class Page
	{
		#region "Class"
		/// <summary>
		/// Stays -1 until a "num" attribute is read or a subclass assigns Numero.
		/// </summary>
		private int num = -1;
		public int Numero
		{
			get { return num; }
			set { num = value; }
		}
		#endregion


		#region "Attribut"
		private Device parent;
		private bool isGlobal = false;

		public Device Parent
		{
			get { return parent; }
			// Only code in this assembly can move a page to another Device.
			internal set { parent = value; }
		}
		public bool IsGlobal
		{
			get { return isGlobal; }
			set { isGlobal = value; }
		}
		public abstract bool IsSelected { get; }
		#endregion

		#region "Constructeur et Init"
		public Page(Device parent)
		{
			this.parent = parent;
		}

		#endregion

		#region "Action genérique"
		public virtual void LoadConfig(XmlLoader xml)
		{
			foreach (XmlAttribute attrib in xml.Root.Attributes)
			{
				// Attribute names are lowered, so "Num" and "NUM" are read the same as "num".
				switch (attrib.Name.ToLower())
				{
					case "num":
						int n;
						bool b = Int32.TryParse(attrib.Value, out n);
						// XmlError throws, so a non-integer value stops loading and num keeps its
						// previous value.
						if (!b) { Config.XmlError(xml, attrib, "L'attribut n'est pas un entier valide");}
						num = n;
						break;
					case "type":
						// Values are also compared in lower case, so "Global" is accepted.
						switch (attrib.Value.ToLower())
						{
							case "global":
								isGlobal = true;
								break;
							case "local":
								isGlobal = false;
								break;
							default:
								Config.XmlError(xml, attrib, "Valeur incorrect, seul les valeurs 'global' et 'local' sont autorisées.");
								break;
						}
						
						break;
					default:
						Config.XmlError(xml, attrib, "Attribut inconnu");
						break;
				}
			}
		}
		/// <summary>
		/// The base writes nothing, so a page saves only what a subclass adds.
		/// </summary>
		public virtual void SaveConfig(XmlNode xml_page, XmlDocument xdoc)
		{
		}

		public virtual void SpecialFunction(ESpecialFunction button_function)
		{
			switch (button_function)
			{
				case ESpecialFunction.Reset:
					// Reset runs before RefreshPreview, so the preview shows the state after the
					// reset.
					Reset();
					RefreshPreview();
					break;
				case ESpecialFunction.Refresh:
					Refresh();
					break;
				case ESpecialFunction.PageUp:
				case ESpecialFunction.PageDown:
				case ESpecialFunction.Page0:
				case ESpecialFunction.Page1:
				case ESpecialFunction.Page2:
				case ESpecialFunction.Page3:
				case ESpecialFunction.Page4:
				case ESpecialFunction.Page5:
				case ESpecialFunction.Page6:
				case ESpecialFunction.Page7:
				case ESpecialFunction.Page8:
				case ESpecialFunction.Page9:
					// Navigation changes which page the Device has selected, so it is handled by
					// the parent Device, not by the page.
					parent.SpecialFunction(button_function);
                    break;
				default:
					break;
			}
		}

		

		public abstract void Reset();
		public abstract void Refresh();
		public abstract void RefreshPreview();

		public abstract void UpdatePagePreview();
		#endregion
	}
}
