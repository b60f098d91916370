/*
 * A text held in memory that can be written out as a file, in the iso-8859-1 encoding that
 * XmlLoader declares for the settings files it creates.
 */
#region Using Directives
using System.IO;
using System.Text;
#endregion

namespace Lantelix.DataManager
{
    public class DataString
    {
        private string data;

        public DataString(string data)
        {
            this.data = data;
        }

        /// <summary>
        /// Ecrit le texte dans le fichier, qui est remplacé s'il existe
        /// </summary>
        /// <param name="filename">Chemin du fichier</param>
        public void EcrireFichier(string filename)
        {
            File.WriteAllText(filename, data, Encoding.GetEncoding("iso-8859-1"));
        }
    }
}
