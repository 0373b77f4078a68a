/*
 * Parses abbreviation records out of a raw binary file into AbbreviationDataClass objects.
 * LoadAbbreviationFile reads the whole file into memory and splits it on a fixed header byte
 * pattern. It then splits each record on a second pattern into a token part and a description
 * part. Descriptions starting with RTF markup are turned into plain text through one shared
 * RichTextBox, which is disposed after the loop. Separate and Equals do all the byte-pattern
 * matching.
 */
using lorneDex.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace lorneDex.TimeslipsAPI
{
    public class AbbreviationFileManager
    {
        public static List<AbbreviationDataClass> LoadAbbreviationFile(string filePath)
        {
            var parsedAbbreviations = new List<AbbreviationDataClass>();

            var sAbbreviationHeader = new byte[] { 0xD8, 0x27, 0x01, 0x00 };
            var sAbbreviationSeparator = new byte[] { 0x00, 0x01, 0x00, 0xD0, 0x07 };

            FileStream fs = new FileStream(filePath, FileMode.Open, System.IO.FileAccess.Read);
            int length = (int)fs.Length;  // get file length
            byte[] buffer = new byte[length];            // create buffer
            fs.Read(buffer, 0, length);
            fs.Close();

            var abbreviations = Separate(buffer, sAbbreviationHeader);

            RichTextBox richTextBox = new RichTextBox();
            // Starts at 1 because the bytes before the first header are skipped; a file with no
            // header gives Separate one part, so nothing is added.
            for (int i = 1; i < abbreviations.Length; i++)
            {
                var descAndData = Separate(abbreviations[i], sAbbreviationSeparator);

                var descBytes = descAndData[0];
                // The first 4 bytes of the part before the separator are skipped, and the rest is
                // read as the token in the system default code page.
                string descToken = Encoding.Default.GetString(descBytes, 4, descBytes.Length - 4);

                // The second part is read unconditionally, so each record is expected to contain
                // the separator; its first 2 bytes are skipped.
                var dataBytes = descAndData[1];
                string description = Encoding.Default.GetString(dataBytes, 2, dataBytes.Length - 2);
                try
                {
                    // If the RichTextBox rejects the RTF, the catch leaves the raw string as the
                    // description.
                    if (description.StartsWith(@"{\rtf"))
                    {
                        richTextBox.Rtf = description;
                        description = richTextBox.Text;

                    }
                }
                catch (Exception )
                {
                }


                AbbreviationDataClass abbreviationDataClass = new AbbreviationDataClass();

                abbreviationDataClass.TOKEN = descToken;
                // Embedded NUL characters become spaces in the stored description.
                abbreviationDataClass.DESC = description.Replace('\0', ' ');

                parsedAbbreviations.Add(abbreviationDataClass);

            }
            richTextBox.Dispose();
            richTextBox = null;

            return parsedAbbreviations;
        }

        /// <summary>
        /// Returns the bytes after the first occurrence of separator, or throws if it never occurs.
        /// </summary>
        byte[] SeparateAndGetLast(byte[] source, byte[] separator)
        {

            for (int i = 0; i < source.Length; i++)
            {
                if (Equals(source, separator, i))
                {
                    int destIndex = i + separator.Length;
                    byte[] destfoo = new byte[source.Length - destIndex];
                    Array.Copy(source, destIndex, destfoo, 0, destfoo.Length);
                    return destfoo;
                }
            }

            throw new Exception("not found");
        }

        /// <summary>
        /// Splits source at each non-overlapping match, left to right; n matches give n+1 parts,
        /// and a separator at either end or two in a row yields empty parts. Example: {1,9,2,9,9,3}
        /// split on {9,9} gives {1,9,2} and {3}.
        /// </summary>
        public static byte[][] Separate(byte[] source, byte[] separator)
        {
            var Parts = new System.Collections.Generic.List<byte[]>();
            var Index = 0;
            byte[] Part;
            for (var i = 0; i < source.Length; i++)
            {
                if (Equals(source, separator, i))
                {
                    Part = new byte[i - Index];
                    Array.Copy(source, Index, Part, 0, Part.Length);
                    Parts.Add(Part);
                    Index = i + separator.Length;
                    // Together with the loop's i++, this moves i to the first byte after the
                    // match, so the same bytes cannot start another match.
                    i += separator.Length - 1;
                }
            }
            Part = new byte[source.Length - Index];
            Array.Copy(source, Index, Part, 0, Part.Length);
            Parts.Add(Part);
            return Parts.ToArray();
        }

        /// <summary>
        /// True when separator matches source starting at index; a match that would run past the
        /// end of source counts as false.
        /// </summary>
        public static bool Equals(byte[] source, byte[] separator, int index)
        {
            for (int i = 0; i < separator.Length; i++)
                if (index + i >= source.Length || source[index + i] != separator[i])
                {

                    return false;
                }
            return true;
        }


    }
}
