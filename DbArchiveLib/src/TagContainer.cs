/*
 * Keeps a named list of Tag name/value pairs and saves it as a text file: the first line is the
 * name and each later line is name:value. Read empties the list before loading it. Write saves
 * only tags with a non-empty value, so a tag whose value is null or empty vanishes on a round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DbArchiveLib
{
    public class TagContainer
    {
        private List<Tag> m_tags;
        public List<Tag> Tags
        {
            get { return m_tags; }
            set { m_tags = value; }
        }

        private string m_name;
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public TagContainer()
        {
            m_name = null;
            m_tags = new List<Tag>();
        }

        /// <summary>
        /// Copies the references into a new list, so later changes to the caller's list leave this
        /// one alone, though the Tag objects themselves are shared. A null objtags throws in the
        /// loop.
        /// </summary>
        public TagContainer(string name, List<Tag> objtags)
        {
            m_name = name;
            m_tags = new List<Tag>();

            foreach (Tag tag in objtags)
            {
                m_tags.Add(tag);
            }
        }

        /// <summary>
        /// Only IOException is caught, FileNotFoundException and DirectoryNotFoundException
        /// included, so access and argument errors propagate. If the first line is missing or
        /// empty, the list stays empty and false is returned.
        /// </summary>
        public bool Read(string filename, ref string err)
        {
            m_tags.Clear();

            try
            {
                using (StreamReader sr = File.OpenText(filename))
                {
                    m_name = sr.ReadLine();
                    if (m_name == null || m_name == "")
                    {
                        err = "Incorrect tag file format";
                        return false;
                    }

                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Splits at the first colon, so "a:b:c" gives the name "a" and the value
                        // "b:c". Lines with no colon, or starting with one, are skipped, and "x:"
                        // yields an empty value.
                        int pos = line.IndexOf(":");
                        if (pos > 0 && pos < line.Length)
                        {
                            Tag tag = new Tag();
                            tag.Name = line.Substring(0, pos);
                            tag.Value = line.Substring(pos + 1, line.Length - (pos + 1));
                            m_tags.Add(tag);
                        }
                    }
                    return true;
                }
            }
            catch (System.IO.IOException e)
            {
                err = "tags read error. " + e.Message;
            }
            return false;
        }

        public bool Write(string FileName, ref string err)
        {
            try
            {
                using (StreamWriter sw = File.CreateText(FileName))
                {
                    // A null or empty name writes an empty first line, which Read then rejects.
                    sw.WriteLine(m_name);

                    foreach (Tag tag in m_tags)
                    {
                        if (tag.Value != null && tag.Value != "")
                            sw.WriteLine(tag.Name + ":" + tag.Value);
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                err = "DbArchive document deposit tags file create error\n" + e.Message;
                return false;
            }
        }
    }
}
