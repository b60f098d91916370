/*
 * Static helpers for loading configuration: resolving a file name against the process's current
 * working directory, reporting XML load errors, and turning a wildcard pattern into an anchored
 * regular expression. Every XmlError overload forwards to the four-argument form. That form shows
 * the message in a message box and then throws ArgumentException, so a call to it never returns
 * normally.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows;

using Lantelix.DataManager.XML;
using System.Text.RegularExpressions;

namespace MidiKeyboardTranslator.Configuration
{
	public static class Config
	{
		#region "Class"
		public static string getLocalPath(string filename)
		{
			// The result depends on the directory the process was started from, not on where the
			// executable lives.
			return Path.Combine(Environment.CurrentDirectory, filename);
		}
		#endregion
		

		#region "Xml Error"

		public static void XmlError(XmlLoader xml, string message)
		{
			XmlError(xml, null, null, message);
		}
		public static void XmlError(XmlLoader xml, XmlAttribute attribute)
		{
			XmlError(xml, attribute.Name, attribute.Value, null);
		}
		public static void XmlError(XmlLoader xml, XmlAttribute attribute, string message)
		{
			XmlError(xml, attribute.Name, attribute.Value, message);
		}
		public static void XmlError(XmlLoader xml, XmlNode node)
		{
			XmlError(xml, node.Name, node.Value, null);
		}
		public static void XmlError(XmlLoader xml, XmlNode node, string message)
		{
			XmlError(xml, node.Name, node.Value, message);
		}
		public static void XmlError(XmlLoader xml, string name, string value)
		{
			XmlError(xml, name, value, null);
		}
		public static void XmlError(XmlLoader xml, string name, string value, string message)
		{
			// The "Valeur" line is appended only when value is non-null, so the node and message
			// overloads without a value print just the key.
			string errorMessage = "Une erreur s'est produit lors du chargement du fichier xml: {0}" + Environment.NewLine + "Clé: {1}/{2}" + Environment.NewLine + ((value != null)?"Valeur: {3}":"");
			string to_str = String.Format(errorMessage, message, xml.XmlPath, name, value);
			MessageBox.Show(to_str);
			throw new ArgumentException(to_str);
		}

		#endregion

		/// <summary>
		/// Regex.Escape turns * and ? into \* and \?, which are then widened. For example, "a*.xml"
		/// becomes "a\*\.xml" and then "^a.*\.xml$". The ^ and $ anchors make the pattern match the
		/// whole string, never a substring.
		/// </summary>
		public static string WildcardToRegex(string pattern)
		{
			return "^" + Regex.Escape(pattern).
			   Replace("\\*", ".*").
			   Replace("\\?", ".") + "$";
		}
	}
}
