/*
 * Pairs a Field with an entered value and name, a status code and message, and a list of option
 * rows. Assigning Field also copies the field's name. Information and EntryInstruction derive
 * their text from the field, returning null while no field is set.
 */
using System;
using System.Collections.Generic;


namespace DbArchiveLib
{
    public class Tag
    {
        private Field m_field;
        private int m_status;
        private string m_statusmessage = "";
        private string m_value;
        private string m_name;
        /// <summary>
        /// Each option is a string array, and the list starts empty rather than null.
        /// </summary>
        private List<string[]> m_options = new List<string[]>();

        public List<string[]> Options
        {
            get { return m_options; }
            set { m_options = value; }
        }
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public string Information
        {
            get
            {
                if (m_field == null)
                    return null;
                else return m_field.Information();
            }
        }
        public Field Field
        {
            get { return m_field; }
            // Overwrites Name with the field's name, so a Name set earlier is lost.
            set 
            {
                m_field = value;
                m_name = m_field.Name;
            }
        }
        public int Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        public string StatusMessage
        {
            get { return m_statusmessage; }
            set { m_statusmessage = value; }
        }
        /// <summary>
        /// Starts with no field and an empty value and name, so Information and EntryInstruction
        /// return null until Field is set.
        /// </summary>
        public Tag()
        {
            m_field = null;
            m_status = 0;
            m_value = "";
            m_name = "";
        }
        /// <summary>
        /// Maps the field type code to a prompt. Codes 1 to 8 ask for digits and 10 asks for a
        /// dd/mm/yyyy date. Every other code, including 9 and 0, asks for a string.
        /// </summary>
        public string EntryInstruction()
        {
            int ntype = 0;

            if (m_field == null)
                return null;
            ntype = m_field.Type;
            if (ntype == 1 || ntype == 2 || ntype == 3 || ntype == 4
                || ntype == 5 || ntype == 6 || ntype == 7)
                return "Enter digits 0-9";
            else if (ntype == 8)
                return "Enter digits 0-9";
            else if (ntype == 10)
                return "Enter date format dd/mm/yyyy";
           return "Enter string format";
        }
    }
}
