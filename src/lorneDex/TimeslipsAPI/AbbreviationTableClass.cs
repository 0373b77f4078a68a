/*
 * Reads and writes abbreviation records through a TSAPITable bound to the abbreviations table of
 * an open database handle. Reads go through CommonGetAbbreviation, which fills RECID, TOKEN and
 * DESC from the current record. When the plain description is empty, it falls back to the
 * formatted field and strips RTF. GetAbbreviations walks the table with First and Next, sharing
 * one RichTextBox across records. Create and update write the token and description, save, and
 * read the current record back, copying onlineId, onlineIdRequested and addRecordId from the
 * input, since these are not read from the table.
 */
using lorneDex.DataModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace lorneDex.TimeslipsAPI
{

    class AbbreviationTableClass : TSAPIDatabase.TSAPITable
    {
        /// <summary>
        /// Binds the base table to the abbreviations table id on the given database handle.
        /// </summary>
        public AbbreviationTableClass(IntPtr database) : base(database, TSAPIConst.cTblIDAbbreviations)
        {

        }

        /// <summary>
        /// Builds the object from whichever record is current. The caller supplies the RichTextBox
        /// so a batch read can reuse one control.
        /// </summary>
        public AbbreviationDataClass CommonGetAbbreviation(RichTextBox rtBox)
        {
            AbbreviationDataClass abbreviation = new AbbreviationDataClass();

            abbreviation.RECID = GetFieldAsInt((int)TSAPIConst.cFldAllIDRecord);
            abbreviation.TOKEN = GetFieldAsString((int)TSAPIConst.cFldAbbTblToken, 16);


            string description = GetFieldAsString((int)TSAPIConst.cFldAbbTblDescription, 17);
            // If the formatted read, the StartsWith call or the RTF conversion throws, the
            // exception is swallowed. DESC then gets whatever description holds at that point,
            // which may be the original empty value, null or unconverted RTF.
            if (description == null || description.Length == 0)
            {
                try
                {
                    description = GetFieldAsString((int)TSAPIConst.cFldAbbTblDescriptionFmt, 17);
                    if (description.StartsWith(@"{\rtf"))
                    {
                        rtBox.Rtf = description;
                        description = rtBox.Text;

                    }
                }
                catch (Exception)
                {
                }
            }

            abbreviation.DESC = description;

            return abbreviation;
        }

        /// <summary>
        /// Creates and disposes a RichTextBox for a single read of the current record.
        /// </summary>
        public AbbreviationDataClass GetAbbreviation()
        {
            RichTextBox richTextBox = new RichTextBox();

            var abbreviation = CommonGetAbbreviation(richTextBox);

            richTextBox.Dispose();
            richTextBox = null;

            return abbreviation;
        }

        public List<AbbreviationDataClass> GetAbbreviations()
        {
            var tmpAl = new List<AbbreviationDataClass>();
            // Returns an empty list when positioning before the first record fails or First
            // returns 0.
            if (BeforeFirst())
            {

                int count = 0;
                if (First(1) != 0)
                {
                    RichTextBox richTextBox = new RichTextBox();
                    // The do-while reads the record First landed on before advancing, and stops
                    // once Next returns zero or less.
                    do
                    {
                        count += 1;
                        var oAbbreviation = CommonGetAbbreviation(richTextBox);
                        tmpAl.Add(oAbbreviation);
                    } while (Next(1) > 0);

                    richTextBox.Dispose();
                    richTextBox = null;
                }
            }

            return tmpAl;
        }

        /// <summary>
        /// Writes the token and description to a new record, saves it and reads it back.
        /// </summary>
        public AbbreviationDataClass CreateAbbreviation(AbbreviationDataClass abbreviation)
        {

            // Returns null when NewRecord fails, which CreateAbbreviations uses to drop that
            // entry.
            if (NewRecord())
            {
                SetStringField(TSAPIConst.cFldAbbTblToken, abbreviation.TOKEN);
                SetStringField(TSAPIConst.cFldAbbTblDescription, abbreviation.DESC);
                SaveRecord();
                // The read-back gets RECID, token and description from the table rather than from
                // the input object.
                var createdAbbreviation = GetAbbreviation();

                createdAbbreviation.onlineId = abbreviation.onlineId;
                createdAbbreviation.onlineIdRequested = abbreviation.onlineIdRequested;
                createdAbbreviation.addRecordId = abbreviation.addRecordId;

                return createdAbbreviation;

            }

            return null;
        }
        /// <summary>
        /// Creates entries in input order and leaves out failed ones, so the result can be shorter
        /// than the input and its positions need not line up with it.
        /// </summary>
        public List<AbbreviationDataClass> CreateAbbreviations(List<AbbreviationDataClass> abbreviations)
        {

            List<AbbreviationDataClass> abbreviationsCreated = new List<AbbreviationDataClass>();

            foreach (AbbreviationDataClass abbreviation in abbreviations)
            {
                var abbreviationCreated = CreateAbbreviation(abbreviation);
                if (abbreviationCreated != null)
                {
                    abbreviationsCreated.Add(abbreviationCreated);

                }
            }
            return abbreviationsCreated;
        }
        public AbbreviationDataClass UpdateAbbreviation(AbbreviationDataClass abbreviation)
        {
            // Locates the record by RECID converted with Convert.ToInt32; returns null when
            // GotoRecordID fails.
            if (GotoRecordID(Convert.ToInt32(abbreviation.RECID), 2))
            {
                SetStringField(TSAPIConst.cFldAbbTblToken, abbreviation.TOKEN);
                SetStringField(TSAPIConst.cFldAbbTblDescription, abbreviation.DESC);
                SaveRecord();
                // The record is unlocked after saving and before it is read back.
                UnlockRecord();
                // Despite its name, this holds the updated record, with every field from the table
                // except the three copied below.
                var createdAbbreviation = GetAbbreviation();

                createdAbbreviation.onlineId = abbreviation.onlineId;
                createdAbbreviation.onlineIdRequested = abbreviation.onlineIdRequested;
                createdAbbreviation.addRecordId = abbreviation.addRecordId;

                return createdAbbreviation;
            }
            return null;
        }
    }
}
