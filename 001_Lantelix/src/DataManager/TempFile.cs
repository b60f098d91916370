/*
 * Keeps a list of temporary file paths for each owner object and deletes those files on request.
 * The files sit under a folder named after the executable in the system temp directory. All state
 * is static and shared: the owner list, a file-name counter and the base folder. The static
 * constructor empties the base folder when no other process of the same name is running, and the
 * single TempFile instance clears every owner in its finalizer. TempFileOwner binds one owner and
 * a sub-folder so its members need no owner argument.
 */
#region Using Directives
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
#endregion

namespace Lantelix.DataManager
{
    public class TempFile
    {
        /// <summary>
        /// Each entry pairs an owner with its registered paths; getList matches owners by
        /// reference.
        /// </summary>
        private static List<Pair<object, List<string>>> list = new List<Pair<object, List<string>>>(); 
        private static int autofilenamenumber = 0;

        /// <summary>
        /// Repertoire de travail
        /// </summary>
        private static string basetempsdir = Path.GetTempPath() + Path.GetFileNameWithoutExtension(Application.ExecutablePath)+Path.DirectorySeparatorChar;

        static TempFile()
        {
            instance = null;

            // Leftovers from earlier runs are removed only when this is the sole process with this
            // name, so a second running copy does not wipe the first one's files.
            if (!PrevInstance())
            {
                DeleteBase();
            }

            instance = new TempFile();
        }
        protected TempFile()
        {
        }

        ~TempFile()
        {
            // TempFileOwner objects inherit this finalizer but are never the instance, so only the
            // singleton's finalization clears all owners and the folder.
            if (this == instance)
            {
                Clear();
            }
        }

        private static TempFile instance;

        public static TempFile Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Retourne true si le programme a déja été executé
        /// </summary>
        private static bool PrevInstance()
        {
            Array ap = Process.GetProcessesByName(
                                   Process.GetCurrentProcess().ProcessName);

            // The current process is counted too, so more than one means another process with the
            // same name is running.
            if (ap.Length > 1)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Crée une nouvelle TempFile pour le gérant
        /// </summary>
        /// <param name="Owner">Objet gérant</param>
        /// <returns>Nouvelle TempFile valide</returns>
        public static string getNewTempFile(object Owner, string SubDir, string Filename)
        {
            // An absolute SubDir replaces the base folder in Path.Combine, and "" leaves the base
            // folder unchanged.
            string dir = Path.Combine(basetempsdir, SubDir);

            CreateDir(dir);

            Pair<object, List<string>> pair = getList(Owner, true);
            string temp;

            if (dir[dir.Length - 1] != Path.DirectorySeparatorChar)
            {
                dir = dir + Path.DirectorySeparatorChar;
            }

            // Only the path is built and recorded, once per owner; no file is created.
            temp = dir + Filename;

            if (!pair.E2.Contains(temp))
            {
                pair.E2.Add(temp);
            }

            return temp;
        }

        /// <summary>
        /// Crée une nouvelle TempFile pour le gérant
        /// </summary>
        /// <param name="Owner">Objet gérant</param>
        /// <returns>Nouvelle TempFile valide</returns>
        public static string getNewTempFile(object Owner, string SubDir)
        {
            // E.g. with the counter at 7 the name is "00000007.dat" and the counter moves on to 8.
            return getNewTempFile(Owner, SubDir, (autofilenamenumber++).ToString("00000000") + ".dat");
        }

        /// <summary>
        /// Crée une nouvelle TempFile pour le gérant
        /// </summary>
        /// <param name="Owner">Objet gérant</param>
        /// <returns>Nouvelle TempFile valide</returns>
        public static string getNewTempFile(object Owner)
        {
            return getNewTempFile(Owner, "");
        }

        /// <summary>
        /// Permet d'ajouter une TempFile existante
        /// </summary>
        /// <param name="Owner">Objet gérant</param>
        /// <returns>TempFile ajoutée</returns>
        public static string addTempFile(object Owner, string Fullname)
        {
            // The path is only recorded for later deletion and need not lie under the base folder.
            Pair<object, List<string>> pair = getList(Owner, true);

            if (!pair.E2.Contains(Fullname))
            {
                pair.E2.Add(Fullname);
            }

            return Fullname;

        }

        /// <summary>
        /// Retourne le repertoire de travaille
        /// </summary>
        /// <returns>Repertoire de travail</returns>
        public static string getTempDir()
        {
            return getTempDir("");
        }

        /// <summary>
        /// Retourne le repertoire de travaille
        /// </summary>
        /// <param name="SubDir">Sous répértoire</param>
        /// <returns>Repertoire de travail</returns>
        public static string getTempDir(string SubDir)
        {
            // Plain concatenation, so SubDir is relative to the base folder; a separator is added
            // unless SubDir is null, empty or already ends with one, e.g. "img" gives base +
            // "img\". The folder is created before returning.
            string retour = (basetempsdir) + SubDir +
                ((SubDir == "" || SubDir == null || SubDir[SubDir.Length - 1] == Path.DirectorySeparatorChar) ? "" :
                    Path.DirectorySeparatorChar.ToString());


            CreateDir(retour);

            return retour;
        }

        /// <summary>
        /// Création dynamique des répertoires
        /// </summary>
        private static void CreateDir(string dir)
        {
            DirectoryInfo di = new DirectoryInfo(dir);

            if (di.Exists)
            { return; }

            CreateDir(Path.GetDirectoryName(dir));
            di.Create();
        }

        /// <summary>
        /// Retourne la tempfile de l'objet, si nn elle la créer
        /// </summary>
        private static Pair<object, List<string>> getList(object Owner, bool autocreate)
        {
            // The list is shared with TempFileOwner finalizers, which run on another thread.
            lock (list)
            {
                foreach (Pair<object, List<string>> pair in list)
                {
                    if (pair.E1 == Owner)
                    {
                        return pair;
                    }
                }

                if (!autocreate)
                {
                    return null;
                }

                // Reached only with autocreate; Clear and Delete pass false, so they never add empty
                // entries.
                Pair<object, List<string>> retour = new Pair<object, List<string>>(Owner, new List<string>());
                list.Add(retour);
                return retour;
            }
        }

        /// <summary>
        /// Supprime toutes les TempFile du gérant
        /// </summary>
        /// <param name="Owner">Objet gérant</param>
        public static void Clear(object Owner)
        {
            bool ok = false;

            Pair<object, List<string>> pair = getList(Owner, false);

            if (pair == null)
            {
                return;
            }

            // Runs backwards, so removing a path does not shift entries not yet visited.
            for (int i = (pair.E2.Count - 1); i >= 0; i--)
            {
                string s = pair.E2[i];
                FileInfo fi = new FileInfo(s);

                if (fi.Exists)
                {
                    try
                    {
                        fi.Delete();
                        // A path is dropped only once its file is confirmed gone; a file still
                        // present after Delete, or one that could not be deleted, sets ok, which
                        // keeps the owner's entry.
                        if (!(new FileInfo(s)).Exists)
                        {
                            pair.E2.Remove(s);
                        }
                        else
                        {
                            ok = true;
                        }
                    }
                    catch (Exception)
                    {
                        ok = true;
                    }
                }
            }

            if (!ok)
            {
                // Unless some file survived, the whole owner entry is dropped, including paths
                // whose files never existed.
                lock (list)
                {
                    list.Remove(pair);
                }
            }
        }

        /// <summary>
        /// Supprime toutes les TempFile
        /// </summary>
        public static void Clear()
        {
            // Backwards because Clear(owner) may remove the current entry from the list.
            lock (list)
            {
                for (int i = (list.Count - 1); i >= 0; i--)
                {
                    Clear(list[i].E1);
                }
            }

            // As in the static constructor, the shared base folder is kept while another process
            // with this name runs.
            if (!PrevInstance())
            {
                DeleteBase();
            }
        }

        /// <summary>
        /// Suppression d'un tempfile
        /// </summary>
        public static bool Delete(object Owner, string Filename)
        {
            Pair<object, List<string>> pair = getList(Owner, false);

            if (pair == null)
            {
                return false;
            }

            for (int j = 0; j < pair.E2.Count; j++)
            {
                string s = pair.E2[j];
                // Paths are compared as exact strings, so the same file written differently is not
                // found.
                if (s == Filename)
                {
                    FileInfo fi = new FileInfo(s);

                    if (fi.Exists)
                    {
                        try
                        {
                            fi.Delete();
                            if (!(new FileInfo(s)).Exists)
                            {
                                pair.E2.Remove(s);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // true means the file existed when found, even if deleting it failed; a
                        // registered path whose file is already gone returns false and stays
                        // recorded.
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Suppression d'un tempfile
        /// </summary>
        public static bool Delete(string Filename)
        {
            lock (list)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (Delete(list[i].E1, Filename))
                    { return true; }
                }
            }

            return false;
        }

        /// <summary>
        /// Nettoyage du répertoire
        /// </summary>
        private static void DeleteBase()
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(basetempsdir);

                if (di.Exists)
                {
                    di.Delete(true);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// TempFile liée a un objet
    /// Exemple: public class myClass : TempFileOwner
    /// un appel a getNewTempFile() créer un fichier de travail liée a l'objet
    /// Le fichier est supprimer a la mise hors service de l'objet.
    /// </summary>
    public class TempFileOwner : TempFile
    {
        /// <summary>
        /// Used only as the key into the shared list.
        /// </summary>
        protected object Owner;
        /// <summary>
        /// Empty or ending with a separator after setTempDir; prefixed to every sub-folder this
        /// owner uses.
        /// </summary>
        protected string subdir = "";
        public TempFileOwner(object Owner)
        {
            this.Owner = Owner;
        }
        ~TempFileOwner()
        {
            // Deletes this owner's files at finalization; the inherited TempFile finalizer then
            // does nothing, as this is not the singleton.
            Clear();
        }

        public string getNewTempFile(string SubDir, string Filename)
        {
            return getNewTempFile(Owner, subdir + SubDir, Filename);
        }

        public string getNewTempFile(string SubDir)
        {
            return getNewTempFile(Owner, subdir + SubDir);
        }

        public string getNewTempFile()
        {
            return getNewTempFile(Owner, subdir);
        }

        public string addTempFile(string Fullname)
        {
            return addTempFile(Owner, Fullname);
        }

        /// <summary>
        /// Retourne le répertoire de travail
        /// </summary>
        /// <returns>Repertoire de travail</returns>
        public new string getTempDir()
        {
            return getTempDir(null);
        }

        /// <summary>
        /// Repertoire de travail sp"cifique au gestionnaire
        /// </summary>
        public new string getTempDir(string SubDir)
        {
            // Builds subdir plus SubDir with a trailing separator, relative to the base folder;
            // getTempDir(null) gives the owner's own folder.
            return TempFile.getTempDir(subdir + SubDir +
                ((SubDir == "" || SubDir == null || SubDir[SubDir.Length - 1] == Path.DirectorySeparatorChar) ? "" :
                    Path.DirectorySeparatorChar.ToString()));

        }

        public string setTempDir(string SubDir)
        {
            // Normalised so subdir can be prefixed to other names, e.g. "work" becomes "work\" and
            // a later sub-folder "img" gives "work\img\".
            if (SubDir == "" || SubDir == null)
            {
                SubDir = "";
            }
            else if (SubDir[SubDir.Length - 1] != Path.DirectorySeparatorChar)
            {
                SubDir = SubDir + Path.DirectorySeparatorChar;
            }

            subdir = SubDir;

            return getTempDir();
        }

        /// <summary>
        /// Supprime toutes les TempFile du gérant
        /// </summary>
        public new void Clear()
        {
            Clear(Owner);
        }

        public new bool Delete(string Filename)
        {
            return Delete(Owner, Filename);
        }

    }

    /// <summary>
    /// Couple de variable typé
    /// </summary>
    /// <typeparam name="Type1">Type première variable</typeparam>
    /// <typeparam name="Type2">Type deuxième variable</typeparam>
    public class Pair<Type1, Type2>
    {
        Type1 e1;
        Type2 e2;


        public Pair(Type1 e1, Type2 e2)
        {
            this.e1 = e1;
            this.e2 = e2;
        }

        public Type1 E1
        {
            get { return e1; }
            set { e1 = value; }
        }

        public Type2 E2
        {
            get { return e2; }
            set { e2 = value; }
        }

    }
}
