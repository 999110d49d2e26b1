/*
 * Stores byte blobs as .sav files in a cache folder beside the executing assembly, one folder per
 * product and application version. An in-memory list of full paths is kept, and contains looks
 * only at that list. addData overwrites the file and moves its path to the end of the list, so the
 * list runs from least to most recently written. getData reads the file directly without the list.
 * setProduct replaces the list with the product*.sav files found in the assembly's own directory.
 */
#nullable disable
namespace Sybevo.EVLADEX.GenericReader
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;

    /// <summary>
    ///  This class encapsulates the caching mechanism: one folder beside the assembly for each
    ///  product and application version, one file per entry.
    /// </summary>
    internal class FileCache
    {
        private string folder;

        public FileCache(string product, string appVersion)
        {
            content = new ArrayList();
            // For product "x" and version "1" the folder is cache_x_1 in the assembly's directory.
            // CreateDirectory does nothing if the folder already exists.
            folder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "cache_" + product + "_" + appVersion);
            Directory.CreateDirectory(folder);
        }

        public void setProduct(string product)
        {
            content.Clear();

            string codeBase = Assembly.GetExecutingAssembly().Location;

            string path = Path.GetDirectoryName(codeBase);

            string[] files = Directory.GetFiles(path, "product*.sav");
            foreach (string file in files)
            {
                content.Add(file);
            }
        }

        public bool contains(string name)
        {
            string path = "";

            // A name starting with "//" is taken as a full path as is. Any other name is mapped to
            // name.sav inside the cache folder, the same form addData stores.
            if (!name.StartsWith("//"))
            {
                path = Path.Combine(folder, name + ".sav");
            }
            else
            {
                path = name;
            }

            // Only the in-memory list is checked, which starts empty. A file left on disk by an
            // earlier run counts as absent until it is rewritten or listed by setProduct.
            return content.Contains(path);
        }

        public byte addData(string name, sbyte[] b)
        {
            // Reinterprets the signed array as unsigned bytes through the runtime's array cast and
            // writes it unchanged.
            return addData(name, (byte[])(Array)b);
        }

        public byte addData(string name, byte[] b)
        {
            FileStream fs = null;

            string path = Path.Combine(folder, name + ".sav");


            try
            {
                // FileMode.Create replaces any existing entry of the same name.
                fs = new FileStream(path, FileMode.Create);
                fs.Write(b, 0, b.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Close();
                }
                // Any failure to open or write returns OTHER and leaves the list unchanged.
                return FileCache.OTHER;
            }

            updateList(path);
            return FileCache.SUCCESS;
        }

        public byte[] getData(String name)
        {
            byte[] buffer = null;
            FileStream fs = null;

            string path = Path.Combine(folder, name + ".sav");

            try
            {
                fs = new FileStream(path, FileMode.Open);
                int sz = (int)fs.Length;
                buffer = new byte[sz];
                fs.Read(buffer, 0, sz);
                return buffer;
            }
            catch (Exception e)
            {
                // A missing or unreadable file gives null rather than an exception.
                return null;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        private void updateList(String name)
        {
            // name is already the full path, which contains would extend again.
            if (content.Contains(name))
            {
                // Removing the path first keeps each path in the list once, at the position of its
                // latest write.
                content.Remove(name);
            }
            // Add to the end of the list
            content.Add(name);
        }

        public ArrayList content;

        public const string CSS = "_C_";
        public const string LOADING = "_L_";
        public const string PAGE = "_P_";
        public const string BOOKMARK = "_B_";

        public const byte SUCCESS = 0;
        public const byte OUT_OF_MEMORY = 1;
        public const byte OTHER = 2;
    }

}
