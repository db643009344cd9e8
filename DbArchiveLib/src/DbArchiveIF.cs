/*
 * Declares the managed side of the dbcsarchive.dll native library: constant and enum code sets, a
 * long list of P/Invoke entry points, and one managed helper that maps file-type names to BLOB
 * type codes. The imports pass plain int handles rather than objects. Many take a connection, and
 * others work on a document-type handle (hdoctype), a search or result handle, a row buffer or a
 * BLOB handle, so callers must carry these ints from one call to the next. Text comes back through
 * StringBuilder or byte-array buffers that the caller sizes. The library is loaded when the first
 * import is called, not when the class is first used.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DbArchiveLib
{
    public class DbArchiveIF
    {
        /// <summary>
        /// Holds the container flag as the top bit of a 32-bit type code. It is a mutable static
        /// field rather than a const, so any code can change it, and GetBLOBTypeFromString reads
        /// its current value for "CONTAINER". Because it is a uint, it needs a cast before it can
        /// go into the int parameters of the imports.
        /// </summary>
        public static uint BT_CONTAINER = 0x80000000;

        // BLOB type numbers as ints: TIFF, TTIFF and TJPEG are the DL, FL and JL lists, CTIFF the
        // container-flagged DL.
        public const int TEXT = 3, PDF = 8, HTML = 9, XML = 10, JPEG = 11;
        /// <summary>
        /// CTIFF is 0x80000000 | 0xff, the BT_CONTAINER bit over BT_DL. The literal 0x800000ff is a
        /// uint above int.MaxValue, and constant conversions are checked at compile time, so
        /// unchecked is required. The result is that bit pattern read as a signed int, -2147483393.
        /// </summary>
        public const int TIFF = 0xff, TTIFF = 0x100, TJPEG = 0x101, CTIFF = unchecked((int)0x800000ff);

        /// <summary>
        /// Page formats for DbCSConvertBLOB and DbCSGetConvertedBLOBPage; 2 is plain TIFF.
        /// </summary>
        public enum FIFMT
        {
            /// <summary>
            /// Any int, 2 included, can be cast to FIFMT without error; such a value simply has no
            /// name here, and Enum.IsDefined returns false for it.
            /// </summary>
            FIF_JPEG = 1,
            FIF_PNG = 3,
            FIF_TIFF_CCITTFAX4 = 4,
            FIF_OPTIMISED_TIFF_CCITTFAX4 = 5,
        }

        /// <summary>
        /// As with DocLookup below, 0 is the not-verified state, so a field or array element of
        /// this type that was never assigned reads as TAG_NOT_VERIFIED rather than as success or
        /// failure.
        /// </summary>
        public enum TagLookup
        {
            TAG_NOT_VERIFIED = 0,
            TAG_VERIFIED_SUCCESS = 1,
            TAG_VERIFIED_FAIL = 2,
        }

        public enum DocLookup
        {
            DOC_NOT_VERIFIED = 0,
            DOC_VERIFIED_SUCCESS = 1,
            DOC_VERIFIED_FAIL = 2,
        }

        public enum BlobViewers
        {
            VIEWER_TIFF = 0,
            VIEWER_GENERIC = 1,
            VIEWER_TEXT = 2,
        }

        /// <summary>
        /// Codes 0 to 12 run without gaps, and the list types sit at 0xff, 0x100 and 0x101. None of
        /// them uses the top bit, which is the bit held by BT_CONTAINER. GetBLOBTypeFromString
        /// returns these values cast to int.
        /// </summary>
        public enum BLOBTypes
        {
            BT_UNKNOWN = 0,
            BT_PCL = 1,
            BT_TIF = 2,
            BT_TEXT = 3,
            BT_FAX = 4,
            BT_PCX = 5,
            BT_TF3_192 = 6,
            BT_TF4 = 7,
            BT_PDF = 8,
            BT_HTML = 9,
            BT_XML = 10,
            BT_JPG = 11,
            BT_CPCL = 12,
            BT_DL = 0xff,
            BT_FL = 0x100,
            BT_JL = 0x101,
        }

        /// <summary>
        /// Values run 0 to 11 without gaps. EQ, BEGINS, CONTAINS and INRANGE each have their NOT
        /// form at the next value up, while LT, LE, GT and GE are four separate comparisons.
        /// </summary>
        public enum SearchOperations
        {
            SO_EQ = 0,
            SO_NE = 1,
            SO_LT = 2,
            SO_LE = 3,
            SO_GT = 4,
            SO_GE = 5,
            SO_BEGINS = 6,
            SO_NOT_BEGINS = 7,
            SO_CONTAINS = 8,
            SO_NOT_CONTAINS = 9,
            SO_INRANGE = 10,
            SO_NOT_INRANGE = 11
        }

        /// <summary>
        /// Codes run 0 to 13 without gaps, and FT_UNKNOWN is 0, so an unassigned value of this type
        /// reads as unknown.
        /// </summary>
        public enum FieldTypes
        {
            FT_UNKNOWN = 0,
            FT_INTEGER = 1,
            FT_INT32 = 2,
            FT_INT16 = 3,
            FT_INT8 = 4,
            FT_BYTE = 5,
            FT_WORD = 6,
            FT_DWORD = 7,
            FT_FLOATING_POINT = 8,
            FT_STRING = 9,
            FT_DATE = 10,
            FT_TIME = 11,
            FT_BLOB = 12,
            FT_CURRENCY = 13
        }

        /// <summary>
        /// LC_OK is 0, so a LogonCodes value that was never set reads as success; every other code,
        /// 1 to 7, is a distinct failure.
        /// </summary>
        public enum LogonCodes
        {
            LC_OK = 0,
            LC_INVALID_USERNAME = 1,
            LC_MAX_USERS_LOGGED_ON = 2,
            LC_NO_LOGON_LIST = 3,
            LC_NO_USER_DATA = 4,
            LC_INVALID_ACCESS_LEVEL = 5,
            LC_INVALID_ARGS = 6,
            LC_COMMS_ERROR = 7
        }

        /// <summary>
        /// RowEntryFlags, FieldFlags, DocumentFlags and DataProcessingFlags each use one bit per
        /// value, so values combine with | and are tested with &amp;. For example, FF_REQUIRED |
        /// FF_USE_MINMAX is 12, and (flags &amp; 8) != 0 tests FF_USE_MINMAX. None of them carries
        /// [Flags], so ToString on a combination prints the number, not the names.
        /// </summary>
        public enum RowEntryFlags
        {
            RE_DELETED = 1,
            RE_HIVED = 2
        }

        public enum FieldFlags
        {
            FF_SYSTEM = 1,
            FF_HIDDEN = 2,
            FF_REQUIRED = 4,
            FF_USE_MINMAX = 8
        }

        public enum DocumentFlags
        {
            DF_SYSTEM = 1,
            DF_HIDDEN = 2,
            DF_VERIFY_WITH_DEF = 4
        }

        public enum BLOBOperationTypes
        {
            BLOB_View = 0,
            BLOB_Print = 1,
            BLOB_Fax = 2,
            BLOB_Mail = 3,
            BLOB_Fax_Lookup = 4,
            BLOB_Mail_Lookup = 5
        }

        /// <summary>
        /// Fourteen single-bit values from 0x1 to 0x2000 fill the low 14 bits. For example,
        /// DP_VIEW_DOCUMENT | DP_EXPORT_IMAGE_DATA is 0x00001 | 0x01000 = 0x01001, which is 4097.
        /// </summary>
        public enum DataProcessingFlags
        {
            DP_VIEW_DOCUMENT = 0x00001,
            DP_ADD_DOCUMENT_ENTRY = 0x00002,
            DP_FILL_BLANK_TAGS = 0x00004,
            DP_MODIFY_ENTRY = 0x00008,
            DP_DELETE_ENTRY = 0x00010,
	        DP_TEMP_ANNOTATE = 0x00020,
            DP_ANNOTATE_GROUP_1 = 0x00040,
            DP_ANNOTATE_GROUP_2 = 0x00080,
            DP_ANNOTATE_GROUP_3 = 0x00100,
            DP_BURN_ANNOTATION = 0x00200,
            DP_MODIFY_ANNOTATION = 0x00400,
            DP_DELETE_ANNOTATION = 0x00800,
            DP_EXPORT_IMAGE_DATA = 0x01000,
            DP_EXPORT_TAG_DATA = 0x02000
        }

        public enum TransformCommands
        {
            TCMD_UNKNOWN = 0,
            TCMD_ADD_DOC = 1,
            TCMD_FAX = 2,
            TCMD_EMAIL = 3,
            TCMD_PRINT = 4,
            TCMD_LOOKUP = 5
        }

        /// <summary>
        /// No CharSet is given here or on most imports, so string arguments are marshaled as ANSI
        /// and characters outside the system code page may be replaced. If the library cannot be
        /// loaded, the first import called throws DllNotFoundException.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSConnect(string servername, int port);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSDisconnect(int connection);

        /// <summary>
        /// failreason is passed by reference, so the caller must assign it before the call and the
        /// native side can write a value back into it. The same holds for every other ref int
        /// parameter in this class.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSLogon(int connection, string username, string password , ref int failreason);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSSetLogonToken(int connection, int sid);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSLogoff(int connection );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSServerVersion(int connection );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetNumDocumentTypes(int connection );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDocumentTypeN(int connection , int n );

        /// <summary>
        /// The marshaler gives the native side a buffer sized from the StringBuilder's Capacity and
        /// copies the text back after the call, so buflen must not exceed that capacity. This rule
        /// applies to every StringBuilder-and-length pair below.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDocumentTypeName(int hdoctype, StringBuilder buf , int buflen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDocumentTypeDisplayName(int hdoctype, StringBuilder buf , int buflen );

        [DllImport("dbcsarchive.dll")]
        public static extern void DbCSReleaseDocumentTypeHandle(int hdoctype );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDocumentFlags(int hdoctype );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetNumFields(int hdoctype );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldName(int hdoctype , int pos , StringBuilder buf , int buflen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldDisplayName(int hdoctype , int pos , StringBuilder buf , int buflen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldComment(int hdoctype , int pos , StringBuilder buf , int buflen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldMaxLen(int hdoctype , int pos );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldSize(int hdoctype , int pos );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldType(int hdoctype , int pos , ref int maxlen);


        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetFieldFlags(int hdoctype , int pos );

        /// <summary>
        /// With no EntryPoint set, the C# method name is the exported symbol that gets looked up.
        /// This import and the others without the DbCS prefix therefore bind to exactly these
        /// names, and renaming one makes its first call throw EntryPointNotFoundException.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int CreateLinkSearch(int connection , string tablename );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSEndLinkSearch(int connection , int hresults );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetNumLinks(int connection , int hresults );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetLinks(int connection , int hresults , ref int numlinks);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetLinkNDestTable(int buflink , int n, StringBuilder bufresult , int maxlen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetLinkNDescription(int buflink , int n , StringBuilder bufresult , int maxlen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetLinkNSrcField(int buflink , int n );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetLinkNDestField(int buflink , int n );

        /// <summary>
        /// Unlike DbCSReleaseDocumentTypeHandle, this takes no handle, so whatever it releases is
        /// held inside the library rather than passed from here.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern void DbCSReleaseLinkHandle();

        [DllImport("dbcsarchive.dll")]
        public static extern void DbCSFreeBuffer(int hresults );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSLookup(int connection , string resultfile , string tags , int cmd);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSServerValidate(int connection , string resultfile , string tags , int useadddoc );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSClientValidate(int hdoctype , System.Text.StringBuilder bufresult , string tags );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSClientValidateEx(int hdoctype , System.Text.StringBuilder bufresult , string tags , int displayname , int restrictdate );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetBLOBType(int connection , int blob );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSConvertBLOB(int connection , int blob , int type , int rotation );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetConvertedBLOBPage(int connection , int blob , string localname , int pgno , int pgyype );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetContainerEntry(int connection , int blob , string localName , int pgNo );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetBLOB(int connection , int blob , string localName );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetBLOBMimeArray(int connection , System.Text.StringBuilder err );

        /// <summary>
        /// No length is passed with extn, so the builder's Capacity must already be large enough
        /// for whatever the native side writes. The same applies to GetBMSName and to the err
        /// builders.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int GetExtnFromBLOBType(int type , System.Text.StringBuilder extn );

        [DllImport("dbcsarchive.dll")]
        public static extern int EReadMimeArrayFile(string filename);

        [DllImport("dbcsarchive.dll")]
        public static extern int EWriteMimeArrayFile(string filename , System.Text.StringBuilder err );

        /// <summary>
        /// Maps a file-type name or extension to a type code, ignoring case. Bare names ("TIF") and
        /// dotted extensions (".tif") are both accepted, so a file's extension can be passed
        /// straight in. Anything not listed, including an empty string, gives BT_UNKNOWN (0). A
        /// null name throws, because ToUpperInvariant is called on it.
        /// </summary>
        public static int GetBLOBTypeFromString(string typeName)
        {
            // Order only matters if a name were listed twice, since the first match wins. "TEXT"
            // and "TXT" both give BT_TEXT, ".HTM" and ".HTML" both give BT_HTML, and ".JPEG" gives
            // BT_JPG. A bare "HTM" or "JPEG" without the dot is not accepted and gives BT_UNKNOWN.
            // The name is first upper-cased without regard to culture, as under a Turkish one "i"
            // would not become "I".
            typeName = typeName.ToUpperInvariant();
            // The comparisons use ==, which is ordinal, so only exact upper-cased spellings match.
            // Surrounding spaces are not trimmed, so " TIF" gives 0, and ".TIFF" is not listed
            // either. "CONTAINER" has no dotted form. Its result is BT_CONTAINER cast from uint to
            // int, which in an unchecked context keeps the bits and gives -2147483648 while the
            // field holds its initial value.
            if (typeName == "PCL") return (int)BLOBTypes.BT_PCL;
            else if (typeName == "TIF") return (int)BLOBTypes.BT_TIF;
            else if (typeName == "DL") return (int)BLOBTypes.BT_DL;
            else if (typeName == "TEXT") return (int)BLOBTypes.BT_TEXT;
            else if (typeName == "TXT") return (int)BLOBTypes.BT_TEXT;
            else if (typeName == "FL") return (int)BLOBTypes.BT_FL;
            else if (typeName == "FAX") return (int)BLOBTypes.BT_FAX;
            else if (typeName == "PDF") return (int)BLOBTypes.BT_PDF;
            else if (typeName == "HTML") return (int)BLOBTypes.BT_HTML;
            else if (typeName == "XML") return (int)BLOBTypes.BT_XML;
            else if (typeName == "JPG") return (int)BLOBTypes.BT_JPG;
            else if (typeName == "JL") return (int)BLOBTypes.BT_JL;
            else if (typeName == "CPCL") return (int)BLOBTypes.BT_CPCL;
            else if (typeName == "CONTAINER") return (int)BT_CONTAINER;
            else if (typeName == ".PCL") return (int)BLOBTypes.BT_PCL;
            else if (typeName == ".TIF") return (int)BLOBTypes.BT_TIF;
            else if (typeName == ".DL") return (int)BLOBTypes.BT_DL;
            else if (typeName == ".TEXT") return (int)BLOBTypes.BT_TEXT;
            else if (typeName == ".TXT") return (int)BLOBTypes.BT_TEXT;
            else if (typeName == ".FL") return (int)BLOBTypes.BT_FL;
            else if (typeName == ".FAX") return (int)BLOBTypes.BT_FAX;
            else if (typeName == ".PDF") return (int)BLOBTypes.BT_PDF;
            else if (typeName == ".HTM") return (int)BLOBTypes.BT_HTML;
            else if (typeName == ".HTML") return (int)BLOBTypes.BT_HTML;
            else if (typeName == ".XML") return (int)BLOBTypes.BT_XML;
            else if (typeName == ".JPG") return (int)BLOBTypes.BT_JPG;
            else if (typeName == ".JPEG") return (int)BLOBTypes.BT_JPG;
            else if (typeName == ".JL") return (int)BLOBTypes.BT_JL;
            else if (typeName == ".CPCL") return (int)BLOBTypes.BT_CPCL;
            else return (int)BLOBTypes.BT_UNKNOWN;
        }

        [DllImport("dbcsarchive.dll")]
        public static extern int GetBLOBMimeArrayCount();

        [DllImport("dbcsarchive.dll")]
        public static extern int GetBMSName(int index, System.Text.StringBuilder name);

        [DllImport("dbcsarchive.dll")]
        public static extern void UseMessageBoxErrors(int value);

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetBLOBTypeFromName(int connection , string BLOBTypeName , System.Text.StringBuilder err );

        /// <summary>
        /// BLOBType is a plain int, so either a GetBLOBTypeFromString result or a BLOBTypes value
        /// cast to int can go in, and BLOBHandleResult is written back by reference.
        /// UniversalAddCompoundDocument below has the identical signature, so calling one in place
        /// of the other still compiles.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int UniversalAddSingleDocument(int connection , string tagFileName , string BLOBFileName , string FTSFileName , int BLOBType , string source , ref int BLOBHandleResult );

        [DllImport("dbcsarchive.dll")]
        public static extern int UniversalAddCompoundDocument(int connection , string tagFileName , string BLOBFileName , string FTSFileName , int BLOBType , string source , ref int BLOBHandleResult );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSFELogMessage(int connection , string source , string msg );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSHasServerDefFile(int connection , string tableName );

        /// <summary>
        /// StringBuilder arguments are marshaled in and out. Text the native side writes here stays
        /// in the builder and goes along to any later call given the same builder, such as
        /// DbCSCreateSearch.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSAddIntSearchRequestOperation(int hdoctype , System.Text.StringBuilder bufsearchrequest , int buflen , int fieldnum , int op , int value );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSAddFloatSearchRequestOperation(int hdoctype , System.Text.StringBuilder bufsearchrequest , int buflen , int fieldnum , int op , double value );

        /// <summary>
        /// Unlike its int and float siblings, this takes a byte array and states CharSet.Ansi
        /// explicitly. A byte array is pinned and passed by address, so native writes land directly
        /// in the caller's array, and buflen should not exceed its length. The string value is
        /// converted to ANSI bytes on the way in.
        /// </summary>
        [DllImport("dbcsarchive.dll", CharSet = CharSet.Ansi)]
        public static extern int DbCSAddStringSearchRequestOperation(int dth, byte[] searchbuffer, int buflen, int fieldnum, int op, string value);

        [DllImport("dbcsarchive.dll")]
        public static extern void DbCSInitSearchRequestOperation(System.Text.StringBuilder bufsearchrequest );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSCreateSearch(int connection , string tablename , System.Text.StringBuilder bufsearchrequest );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSCreateFTSSearch(int connection , string tablename , string searchvalues );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSCreateCompoundSearch(int connection , string tablename , string searchvalues, System.Text.StringBuilder bufsearchrequest );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSEndSearch(int connection , int hsearch );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetNumSearchRows(int connection , int hsearch );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetSearchRows(int connection , int hsearch , int min , int max );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSIsRowDeleted(int hdoctype , int rowbuf , int rownum );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetIntField(int hdoctype , int fieldnum , int rowbuf , int rownum );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetStringField(int hdoctype , int fieldnum , int rowbuf , int rownum , System.Text.StringBuilder value, int maxlen );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDirectDate(int day , int month , int year );

        /// <summary>
        /// ClearBLOBArray and AddBLOBToArray take no arguments and return nothing, so any array
        /// they act on is held inside the library, not passed from here.
        /// </summary>
        [DllImport("dbcsarchive.dll")]
        public static extern void ClearBLOBArray( );

        [DllImport("dbcsarchive.dll")]
        public static extern void AddBLOBToArray( );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSFaxBLOB(int connection , int hblob , string name , string address , string company , string subject , string message , int rotation , string username );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSFaxMultipleBLOB(int connection , string faxparams , string message , StringBuilder err );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSEmailBLOB(int connection , int hblob , string address , string subject , string message );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSEmailMultipleBLOB(int connection , string address , string subject , string message , StringBuilder err );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSUnpackDLContainer(int connection , int hblob , string filename );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetContainerEntryHandle(int connection , int hblob , int pgno );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetContainerEntryCount(int connection , int hblob );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSGetDocumentPerms(int connection , int hdoctype );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSDeleteSearchRow(int connection , int hsearch , int rownum );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSSetFieldInSearchBufferFromString(int hdoctype , string name , int rowbuf , int rownum , string value );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSSetFieldValueFromString(int hdoctype , string name , int rowbuf , string value );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSUpdateRow(int connection , int hdoctype , int rowbuf , int rownum );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSExportDocumentToCSV(int connection , string name , string filename , int includeheader );

        [DllImport("dbcsarchive.dll")]
        public static extern int DbCSImportDocumentToCSV(int connection , string name , string filename , int useheader );


	    /// <summary>
	    /// Arguments are marshaled by position, so the order of these eighteen parameters must
	    /// match the native export exactly. Their names play no part in the binding, and swapping
	    /// two ints of the same type still compiles.
	    /// </summary>
	    [DllImport("dbcsarchive.dll")]
        public static extern int DbCSAddAnnotation(int connection , string archuser, int archdate , int hblob , int type , int pgno , string value , int extrainfo , 
		    int xpos , int ypos , int width , int height , int backcolour , int forecolour , int secssincemidnight , string fontname , int fontsize , int attributes );

	    [DllImport("dbcsarchive.dll")]
        public static extern int DbCSFindAnnotationsForBLOB(int connection , int hblob );
    }
}
