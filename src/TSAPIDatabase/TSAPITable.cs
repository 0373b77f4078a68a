/*
 * Wraps one native database table handle from TSDBAP32Wrapper: the constructor opens it, Dispose
 * releases it, and the methods in between move a record cursor, edit records, read and write
 * fields, and set indexes and key ranges. Almost every method checks that the handle is non-zero,
 * calls the matching native function, then calls TSError.CheckError, and returns a neutral value
 * (false, 0 or null) when there is no handle. Field data travels as raw byte buffers, and the
 * GetFieldAs and Set helpers convert between those buffers and .NET types, scaling fixed-point
 * values by 1000 or 10000. A typical read adds fields to the view, calls BeforeFirst and First,
 * then reads fields and calls Next until an end or error status, as GetSQLSyncRecords does.
 */
using lorneDex.DataModel;
using lorneDex.TimeslipsAPI;
using System;
using System.Collections.Generic;
using System.Text;

namespace TSAPIDatabase
{
    /// <summary>
    /// The database handle is kept only so ReleaseTable can check that it is still non-zero; every
    /// native call after the constructor goes through the table handle.
    /// </summary>
    public class TSAPITable : BaseClasses.BaseClass
    {
        public IntPtr table;
        public IntPtr database;
        /// <summary>
        /// Default table id for the overloads that take no table id; it is widened from the UInt16
        /// constructor argument.
        /// </summary>
        public Int32 tableId;

        public TSAPITable(IntPtr database, UInt16 tableId)
        {
            this.database = database;
            this.tableId = tableId;

            // If this is the abbreviations table, we want to open as an editable
            // table.  This is only new in the 1.1 API.
            if (tableId == TSAPIConst.cTblIDAbbreviations)
            {
                int apiVersion = TSDBAP32Wrapper.DB_GetAPIVersion();
                // On older API versions the abbreviations table opens through the ordinary
                // DB_GetTable path, like every other table.
                if (apiVersion >= 110)
                    table = TSDBAP32Wrapper.DB_TSAccessAbbrevTable(database);
                else
                    table = TSDBAP32Wrapper.DB_GetTable(database, tableId);
            }
            else
                table = TSDBAP32Wrapper.DB_GetTable(database, tableId);

            TSError.CheckError();
            // The count is taken once here and nothing in this class updates numRecords afterward,
            // so call GetNumRecords for a current figure; if the open produced a zero handle this
            // stores 0.
            numRecords = GetNumRecords();

        }

        /// <summary>
        /// The native table is released only on an explicit Dispose, not from a finalizer path, and
        /// base.Dispose runs in the finally block even if the release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ReleaseTable();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public virtual bool ReleaseTable()
        {
            bool result = true;

            try
            {
                // Both handles must be non-zero; clearing table afterward makes a second call a
                // no-op that returns true.
                if ((table != IntPtr.Zero) && (database != IntPtr.Zero))
                {
                    result = TSDBAP32Wrapper.DB_ReleaseTable(table);
                    TSError.CheckError();
                    // If CheckError throws, the catch below swallows it before this line runs, so
                    // the handle stays set and the native result is still returned.
                    table = IntPtr.Zero;
                }
            }
            catch
            {
            }

            return result;
        }


        /// <summary>
        /// A non-zero handle is not enough: the first two codes from TSError.GetErrorCodes must
        /// both be 0, and the message text in Item3 is ignored.
        /// </summary>
        public bool Valid()
        {
            if (table == IntPtr.Zero)
                return false;

            Tuple<int, int, string> tuple = TSError.GetErrorCodes();
            return (tuple.Item1 == 0) && (tuple.Item2 == 0);
        }


        public void AddRangeOfFieldsToView(Int32 tableId, UInt16 start, UInt16 end)
        {
            // Both ends are inclusive, so start 3 and end 5 add fields 3, 4 and 5; a start greater
            // than end adds nothing.
            for (ushort i = start; i <= end; i++)
                AddFieldToView(tableId, i);
        }
        public void AddRangeOfFieldsToView(UInt16 start, UInt16 end) => AddRangeOfFieldsToView(tableId, start, end);


        //  We always want to get the special fields.  These are used for figuring out
        //  what was de/added and what has changed.
        public virtual void AddAllFieldsToView()
        {
            AddFieldToView(tableId, TSAPIConst.cFldAllIDRecord);
            AddFieldToView(tableId, TSAPIConst.cFldAllEditCount);
        }

        public Int32 GetNumRecords()
        {
            Int32 numRecords;

            // Returns three kinds of value: the native count, -1 when CheckError reports an error
            // (a true result is treated as an error), and 0 when there is no handle.
            if (table != IntPtr.Zero)
            {
                numRecords = TSDBAP32Wrapper.DB_GetNumRecords(table);
                if (!TSError.CheckError())
                    return numRecords;
                else
                    return -1;
            }
            else
                return 0;
        }
        public Boolean BeforeFirst()
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_BeforeFirst(table);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }
        public Int32 First(Int32 pTBLoadAction)
        {
            Int32 result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_First(table, pTBLoadAction);
                TSError.CheckError();
                return result;
            }
            else
                return 0;
        }
        public Int32 Next(Int32 pTBLoadAction)
        {
            Int32 result = 0;

            // Errors come back as -100, whether CheckError reports them or an exception is thrown,
            // and 0 comes back when there is no handle. Callers therefore have to test for both
            // values, not only for the end-of-table status.
            try
            {
                if (table != IntPtr.Zero)
                {
                    result = TSDBAP32Wrapper.DB_Next(table, pTBLoadAction);
                    if (TSError.CheckError())
                    {
                        return -100;
                    }
                    return result;
                }
            }
            catch
            {
                return -100;
            }


            return 0;
        }
        /// <summary>
        /// Uses the standard load action cTBLdLoad, so the record is loaded as the cursor moves.
        /// </summary>
        public Int32 Next() => Next(TSAPIConst.cTBLdLoad);
        public Boolean GotoRecordID(Int32 recordId, Int32 pTBLoadAction)
        {
            bool result;

            // Record ids of 0 or below are rejected without a native call.
            if ((table != IntPtr.Zero) && (recordId > 0))
            {
                result = TSDBAP32Wrapper.DB_GotoRecordID(table, recordId, pTBLoadAction);
                // Uses the CheckError overload with false, and any reported error turns the result
                // into false.
                if (TSError.CheckError(false))
                {
                    return false;
                }
                return result;
            }
            else
                return false;
        }
        public Int32 GetRecordID()
        {
            Int32 result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_GetRecordID(table);
                TSError.CheckError();
                return result;
            }
            else
                return 0;
        }
        public Int32 GetPosition()
        {
            Int32 result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_GetPosition(table);
                TSError.CheckError();
                return result;
            }
            else
                return 0;
        }

        public Boolean SetPosition(Int32 position, Int32 pTBLoadAction)
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_SetPosition(table, position, pTBLoadAction);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }


        public Boolean NewRecord()
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_NewRecord(table);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }
        public Boolean DeleteRecord()
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_DeleteRecord(table);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }


        public virtual Boolean DeleteRecordByID(Int32 recordId)
        {
            // Load action 1 is passed literally. The delete runs only if the cursor actually
            // reached the record, so a missing id returns false and deletes nothing.
            bool result = GotoRecordID(recordId, 1);

            if (result)
            {
                result = DeleteRecord();
            }

            return result;
        }


        public Boolean SaveRecord()
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_SaveRecord(table);
                // A reported error forces false even if the native save returned true.
                if (TSError.CheckError())
                {
                    return false;
                }
                return result;
            }
            else
                return false;
        }
        public Boolean LockRecord(Boolean hasChanged)
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_LockRecord(table, hasChanged);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }
        public Boolean UnlockRecord()
        {
            bool result;

            if (table != IntPtr.Zero)
            {
                result = TSDBAP32Wrapper.DB_UnlockRecord(table);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }
        public Boolean IsLockedRecord()
        {
            if (table != IntPtr.Zero)
            {
                Boolean hasChanged = false;
                bool isLocked = TSDBAP32Wrapper.DB_IsLockedRecord(table, hasChanged);
                TSError.CheckError();
                return isLocked;
            }
            else
                return false;

        }

        /// <summary>
        /// The table id is passed separately from the handle because the view can take fields named
        /// by another table id. Any exception is swallowed and the method then returns false.
        /// </summary>
        public Boolean AddFieldToView(Int32 tableId, Int32 fieldId)
        {
            try
            {
                if (table != IntPtr.Zero)
                {
                    bool result = TSDBAP32Wrapper.DB_AddFieldToView(table, tableId, fieldId);
                    TSError.CheckError();
                    return result;
                }
            }
            catch
            {

            }

            return false;
        }
        public Boolean GetField(Int32 tableId, Int32 fieldId, Byte[] buffer, Int32 size)
        {
            if (table != IntPtr.Zero)
            {
                bool result = TSDBAP32Wrapper.DB_GetField(table, tableId, fieldId, buffer, size);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }

        public Boolean GetField(Int32 fieldId, Byte[] buffer, Int32 size) => GetField(tableId, fieldId, buffer, size);

        /// <summary>
        /// Reads into a zeroed 32000-byte buffer. Numeric types decode the first four bytes in
        /// machine byte order, and any data type without a case returns null before the error check
        /// runs.
        /// </summary>
        public string GetFieldAsString(Int32 tableId, Int32 fieldId, Int32 dataType)
        {
            string result = null;
            byte[] charBuffer = new byte[32000];
            int size = 32000;

            if (GetField(tableId, fieldId, charBuffer, size))
            {
                switch (dataType)
                {
                    // Only the first byte counts: any non-zero byte gives "YES" and zero gives
                    // "NO".
                    case cFDTBoolean:
                        {
                            bool value = BitConverter.ToBoolean(charBuffer, 0);
                            if (value)
                                result = "YES";
                            else
                                result = "NO";
                            break;
                        }
                    case cFDTByte:
                    case cFDTEnumerated:
                        {
                            byte value = charBuffer[0];
                            result = value.ToString();
                            break;
                        }
                    case cFDTShortText:
                    case cFDTLongText:
                        {
                            // Because the buffer starts zeroed, trimming trailing NULs removes the
                            // unused tail; the text is decoded with the platform default encoding.
                            result = System.Text.Encoding.Default.GetString(charBuffer).TrimEnd('\0');
                            break;
                        }
                    // Dates are returned as the raw integer, not as formatted calendar text.
                    case cFDTDate:
                        {
                            Int32 value = BitConverter.ToInt32(charBuffer, 0);
                            result = value.ToString();
                            break;
                        }
                    // The four bytes are seconds; 3725 becomes "1:02:05" through DurationToString.
                    case cFDTShortDuration:
                        {
                            Int64 value = BitConverter.ToInt32(charBuffer, 0);
                            result = DurationToString(value);
                            break;
                        }
                    case cFDTTime:
                        {

                            Int32 value = BitConverter.ToInt32(charBuffer, 0);
                            result = TimeToString(value);
                            break;
                        }
                    case cFDTRecordID:
                        {
                            Int32 value = BitConverter.ToInt32(charBuffer, 0);
                            result = value.ToString();
                            break;
                        }
                    // Three implied decimals: 12345 gives 12.345, formatted "12.345" using the
                    // current culture's separators. A stored zero leaves result null rather than
                    // "0.000".
                    case cFDTShortFP3:
                        {
                            Int64 value = BitConverter.ToInt32(charBuffer, 0);
                            if (value != 0)
                            {
                                float fValue = value / 1000.0f;
                                result = string.Format("{0:N3}", fValue);
                            }
                            break;
                        }
                    // Four implied decimals with two shown: 1234500 gives 123.45, shown as
                    // "123.45". A zero leaves result null.
                    case cFDTShortMoney:
                        {
                            Int64 value = BitConverter.ToInt32(charBuffer, 0);
                            if (value != 0)
                            {
                                float fValue = value / 10000.0f;
                                result = string.Format("{0:N2}", fValue);
                            }
                            break;
                        }
                    // Decoded like the short money case, from four bytes with the value divided by
                    // 10000, but formatted with three decimals. A zero leaves result null.
                    case cFDTLongMoney:
                        {
                            Int64 value = BitConverter.ToInt32(charBuffer, 0);
                            if (value != 0)
                            {
                                float fValue = value / 10000.0f;
                                result = string.Format("{0:N3}", fValue);
                            }
                            break;
                        }
                    default:
                        return null;
                }
            }

            TSError.CheckError();

            // An empty string, such as blank text, is turned into null, so callers see null for
            // both "no value" and "failed read".
            if ((result != null) && (result.Length == 0))
                result = null;

            return result;
        }
        public string GetFieldAsString(Int32 fieldId, Int32 dataType) => GetFieldAsString(tableId, fieldId, dataType);
        public Int32 GetFieldAsInt(Int32 tableId, Int32 fieldId)
        {
            if (table != IntPtr.Zero)
            {
                // The buffer and size come from the value of cFDTShortDuration, 20 bytes, and only
                // the first four bytes are decoded. A failed read returns 0, which looks the same
                // as a stored zero.
                byte[] charBuffer = new byte[cFDTShortDuration];
                int size = cFDTShortDuration;
                if (GetField(tableId, fieldId, charBuffer, size))
                {
                    return BitConverter.ToInt32(charBuffer, 0);
                }
                TSError.CheckError();
            }
            return 0;
        }
        public Int32 GetFieldAsInt(Int32 fieldId) => GetFieldAsInt(tableId, fieldId);
        /// <summary>
        /// Needs no handle check of its own because GetField returns false when there is no handle,
        /// which gives 0 here.
        /// </summary>
        public Byte GetFieldAsByte(Int32 fieldId)
        {
            byte[] charBuffer = new byte[cFDTShortDuration];
            int size = cFDTShortDuration;
            if (GetField(tableId, fieldId, charBuffer, size))
                return charBuffer[0];
            else
                return 0;
        }
        public Boolean GetFieldAsBoolean(Int32 fieldId)
        {
            // BitConverter.ToBoolean reads only the first byte, so any non-zero first byte is
            // true.
            byte[] charBuffer = new byte[2];
            int size = 2;
            if (GetField(tableId, fieldId, charBuffer, size))
            {
                return BitConverter.ToBoolean(charBuffer, 0);
            }
            else
                return false;
        }
        /// <summary>
        /// Only cFDTShortFP3 (divide by 1000) and cFDTShortMoney (divide by 10000) are decoded; any
        /// other type, a failed read or no handle gives 0.0f.
        /// </summary>
        public float GetFieldAsFloat(Int32 fieldId, Int32 dataType)
        {
            if (table != IntPtr.Zero)
            {
                byte[] charBuffer = new byte[cFDTShortDuration];
                int size = cFDTShortDuration;
                if (GetField(tableId, fieldId, charBuffer, size))
                {
                    switch (dataType)
                    {
                        case cFDTShortFP3:
                            float fValue = BitConverter.ToInt32(charBuffer, 0) / 1000.0f;
                            return fValue;
                        case cFDTShortMoney:
                            fValue = BitConverter.ToInt32(charBuffer, 0) / 10000.0f;
                            return fValue;
                    }
                }
                TSError.CheckError();
            }
            return 0.0f;
        }
        /// <summary>
        /// The caller chooses the buffer size; null means either no handle or a failed read.
        /// </summary>
        public byte[] GetFieldAsByteArray(Int32 tableId, Int32 fieldId, Int32 size)
        {
            if (table != IntPtr.Zero)
            {
                byte[] charBuffer = new byte[size];
                if (GetField(tableId, fieldId, charBuffer, size))
                {
                    return charBuffer;
                }
                TSError.CheckError();
            }
            return null;
        }
        /// <summary>
        /// Data type codes passed as dataType to GetFieldAsString, GetFieldAsFloat and
        /// SetFloatField. The value of cFDTShortDuration is also used as a byte count for several
        /// read buffers.
        /// </summary>
        public const int cFDTUnknown = 0;
        public const int cFDTRecordID = 1;
        public const int cFDTBoolean = 2;
        public const int cFDTByte = 3;
        public const int cFDTWord = 4;
        public const int cFDTSmallInt = 5;
        public const int cFDTLongInt = 6;
        public const int cFDTShortFP2 = 7;
        public const int cFDTLongFP2 = 8;
        public const int cFDTShortFP3 = 9;
        public const int cFDTLongFP3 = 10;
        public const int cFDTShortFP4 = 11;
        public const int cFDTLongFP4 = 12;
        public const int cFDTShortMoney = 13;
        public const int cFDTLongMoney = 14;
        public const int cFDTEnumerated = 15;
        public const int cFDTShortText = 16;
        public const int cFDTLongText = 17;
        public const int cFDTObject = 18;
        public const int cFDTDate = 19;
        public const int cFDTShortDuration = 20;
        public const int cFDTLongDuration = 21;
        public const int cFDTTime = 22;
        public const int cFDTPercent = 23;
        public const int cFDTFormattedText = 24;
        public const int cFDTChar = 25;
        public const int cFDTDateTime = 26;
        public const int cFDTDouble = 27;

        /// <summary>
        /// Hours are not wrapped at 24, and each part goes through Math.Abs separately, so -3725
        /// also gives "1:02:05" and the sign is lost.
        /// </summary>
        private string DurationToString(Int64 duration)
        {
            string result;
            string minutes;
            string seconds;

            result = Math.Abs(duration / 3600).ToString();
            minutes = Math.Abs((duration % 3600) / 60).ToString();
            seconds = Math.Abs(duration % 60).ToString();

            if (minutes.Length == 1)
                minutes = "0" + minutes;

            if (seconds.Length == 1)
                seconds = "0" + seconds;

            result = result + timeSeparator + minutes + timeSeparator + seconds;
            return result;
        }
        private string TimeToString(Int32 time)
        {
            // A value of -1 gives an empty string, which GetFieldAsString then turns into null.
            if (time == -1)
                return "";

            // The value is seconds since midnight. For example, 45296 gives "12:34:56".
            Int32 hours = time / 3600;
            Int32 minutes = (time % 3600) / 60;
            Int32 seconds = (time % 60);
            try
            {
                // TimeSpan.ToString adds a day part once hours reach 24, so 90000 seconds gives
                // "1.01:00:00".
                TimeSpan span = new TimeSpan(hours, minutes, seconds);
                return span.ToString();
            }
            catch
            {
                // If the TimeSpan constructor throws, it tries once more with 12 hours removed,
                // and an exception from that second attempt propagates.
                hours = hours - 12;
                TimeSpan span = new TimeSpan(hours, minutes, seconds);
                return span.ToString();
            }
        }


        /// <summary>
        /// The parameter is named tableIdIn so that it does not shadow the tableId field, which the
        /// short overloads pass in.
        /// </summary>
        public Boolean SetField(Int32 tableIdIn, Int32 fieldId, Byte[] buffer, Int32 size)
        {
            if (table != IntPtr.Zero)
            {
                bool result = TSDBAP32Wrapper.DB_SetField(table, tableIdIn, fieldId, buffer, size);
                TSError.CheckError();
                return result;
            }
            else
                return false;
        }

        public Boolean SetField(Int32 fieldId, Byte[] buffer, Int32 size) => SetField(tableId, fieldId, buffer, size);

        public Boolean SetIntField(Int32 tableIdIn, Int32 fieldId, Int32 value)
        {

            // Four bytes in machine byte order, the same layout GetFieldAsInt reads back.
            byte[] buffer = BitConverter.GetBytes(value);
            return SetField(tableIdIn, fieldId, buffer, 4);
        }

        public Boolean SetIntField(Int32 fieldId, Int32 value) => SetIntField(tableId, fieldId, value);

        public Boolean SetFloatField(Int32 tableIdIn, Int32 fieldId, float value, Int32 dataType)
        {
            decimal intValue = 0;
            decimal coef = 1000;
            if (dataType == cFDTShortMoney)
                coef = 10000;
            // The decimal scale is 10000 for cFDTShortMoney and 1000 for every other type, so 1.5
            // stored as money becomes 15000. The cast below truncates toward zero and throws
            // OverflowException for values outside Int32 or for NaN and infinity.
            intValue = (decimal)value * coef;
            Int32 newValue = (Int32)intValue;
            byte[] buffer = BitConverter.GetBytes(newValue);
            return SetField(tableIdIn, fieldId, buffer, 4);
        }
        public Boolean SetFloatField(Int32 fieldId, float value, Int32 dataType) => SetFloatField(tableId, fieldId, value, dataType);

        public Boolean SetByteField(Int32 tableIdIn, Int32 fieldId, byte value)
        {

            // GetBytes on an Int16 yields two bytes, but only one is passed; on a little-endian
            // machine that first byte is the value itself.
            byte[] buffer = BitConverter.GetBytes((Int16)value);
            return SetField(tableIdIn, fieldId, buffer, 1);
        }
        public Boolean SetByteField(Int32 fieldId, byte value) => SetByteField(tableId, fieldId, value);   
        public Boolean SetBooleanField(Int32 tableIdIn, Int32 fieldId, Boolean value)
        {

            // GetBytes on a bool gives a single byte, 1 for true and 0 for false.
            byte[] buffer = BitConverter.GetBytes(value);
            return SetField(tableIdIn, fieldId, buffer, 1);
        }
        public Boolean SetBooleanField(Int32 fieldId, Boolean value) => SetBooleanField(tableId, fieldId, value);
        public Boolean SetStringField(Int32 tableIdIn, Int32 fieldId, string value)
        {
            if (value != null)
            {
                // The appended NUL is counted in the length, so "abc" is sent as 4 bytes in the
                // platform default encoding. A null string returns false and writes nothing.
                byte[] buffer = System.Text.Encoding.Default.GetBytes(value + "\0");
                return SetField(tableIdIn, fieldId, buffer, buffer.Length);
            }
            else
                return false;
        }
        public Boolean SetStringField(Int32 fieldId, string value) => SetStringField(tableId, fieldId, value);
        public Boolean SetFloatStringField(Int32 fieldId, string value)
        {
            if (value != null)
            {
                // Parsing uses the current culture and throws FormatException on unparsable text.
                // The value is always scaled as short money, so "12.5" is stored as 125000, and
                // null stores 0.
                Double result = Convert.ToDouble(value);
                return SetFloatField(fieldId, (float)result, cFDTShortMoney);
            }
            else
            {
                return SetFloatField(fieldId, 0.0f, cFDTShortMoney);
            }
        }

        public void SetIndex(Int32 pIndexID)
        {
            if (table != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_SetIndex(table, pIndexID);
                TSError.CheckError();
            }
        }

        /// <summary>
        /// The native call does not take the table handle, but nothing is created when there is no
        /// table. The returned pointer is what AddToKeyLookupList extends and DisposeKeyLookupList
        /// hands back to the native layer.
        /// </summary>
        public IntPtr NewKeyLookupList(Int32 pFieldID, Byte[] pData, Int32 pSize)
        {
            if (table == IntPtr.Zero)
                return IntPtr.Zero;

            IntPtr result = TSDBAP32Wrapper.DB_NewKeyLookupList(pFieldID, pData, pSize);
            TSError.CheckError();
            return result;
        }

        public void AddToKeyLookupList(IntPtr pKeyLookupInstP, Int32 pFieldID, Byte[] pData, Int32 pSize)
        {
            if (table != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_AddToKeyLookupList(pKeyLookupInstP, pFieldID, pData, pSize);
                TSError.CheckError();
            }
        }

        /// <summary>
        /// Both key pointers go to the native layer as they are; this wrapper does not check them.
        /// </summary>
        public void SetRange(IntPtr pStartKeyC, IntPtr pEndKeyC)
        {
            if (table != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_SetRange(table, pStartKeyC, pEndKeyC);
                TSError.CheckError();
            }
        }

        /// <summary>
        /// Combines the index choice and the range for the classification byte in one native call,
        /// and returns that call's result.
        /// </summary>
        public Boolean SetTransIndexAndRange(Int32 pIndexID, Byte pClassification)
        {
            if (table != IntPtr.Zero)
            {
                bool b = TSDBAP32Wrapper.DB_TSTransIndexAndRange(table, pIndexID, pClassification);
                TSError.CheckError();
                return b;
            }
            else
                return false;
        }

        public void DisposeKeyLookupList(IntPtr pKeyLookupInstP)
        {
            if (table != IntPtr.Zero)
            {
                TSDBAP32Wrapper.DB_DisposeKeyLookupList(pKeyLookupInstP);
                TSError.CheckError();
            }
        }

        /// <summary>
        /// These initializers run before the constructor body, so the count assigned in the
        /// constructor replaces the 0.
        /// </summary>
        public int numRecords = 0;
        /// <summary>
        /// Used only by DurationToString; TimeToString relies on TimeSpan's own ":" separators.
        /// </summary>
        private string timeSeparator = ":";

        /// <summary>
        /// Builds one BaseDataClass per record holding the record id and edit count from the two
        /// special fields that AddAllFieldsToView adds. If BeforeFirst fails the list comes back
        /// empty, and the cursor is left past the last record read.
        /// </summary>
        public List<BaseDataClass> GetSQLSyncRecords()
        {
            var dateList = new List<BaseDataClass>();
            if (BeforeFirst())
            {
                // Load action 1 is passed literally here and to Next below.
                int pos = First(1);

                // The loop stops when First or Next returns 0, or Next reports an error.
                while (pos != TSAPIConst.cStatusEOF && pos != TSAPIConst.cStatusError)
                {

                    BaseDataClass cl = new BaseDataClass();
                    // Uses the overload that reads from the table's own tableId.
                    cl.RECID = GetFieldAsInt(TSAPIConst.cFldAllIDRecord);
                    cl.EDITCOUNT = GetFieldAsInt(TSAPIConst.cFldAllEditCount);
                    dateList.Add(cl);

                    pos = Next(1);

                }

            }
            return dateList;
        }
    }
}
