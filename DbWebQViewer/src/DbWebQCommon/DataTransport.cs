/*
 * Fetches the body of a URL over HTTP GET as a string. ReadURLData opens the request with
 * DbHTTPOpenHttpRequest and decodes the response stream with ReadURLStream. It then releases the
 * response, stream and reader with DbHTTPCloseHttpRequest. Callers that use the open and close
 * pair directly must keep that order and pass the same three references back to the close call.
 * Failures come back as a false or null result with the exception text in strerrmsg, never as a
 * thrown exception.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

namespace DbWebQCommon
{
    public class DataTransport
    {
        /// <summary>
        /// Returns true only with an open response, stream and reader, which the caller must
        /// release with DbHTTPCloseHttpRequest. A non-OK status closes the response and returns false
        /// with strerrmsg unset.
        /// </summary>
        public static bool DbHTTPOpenHttpRequest(string URIsend,
                                                    ref HttpWebResponse HTTPResponse,
                                                    ref Stream HTTPStream,
                                                    ref StreamReader HTTPStreamReader,
                                                    ref string strerrmsg)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(URIsend);

                webRequest.Method = "GET";

                // GetResponse throws WebException for error statuses such as 404, so those reach
                // the catch block with strerrmsg set. The status check below handles any other
                // status that is not OK.
                HTTPResponse = (HttpWebResponse)webRequest.GetResponse();

                if (HttpStatusCode.OK != HTTPResponse.StatusCode)
                {
                    HTTPResponse.Close();
                    return false;
                }

                HTTPStream = HTTPResponse.GetResponseStream();

                HTTPStreamReader = new StreamReader(HTTPStream);

                return (true);
            }
            catch (Exception dbe)
            {
                // Bad URIs, network failures and error statuses all end here, with the full
                // exception text rather than just the message.
                strerrmsg = dbe.ToString();

                return (false);
            }
        }
        /// <summary>
        /// Closes the reader, stream and response in that order, skipping any that are null, then
        /// sets all three to null so a second call does nothing. If a Close throws, it returns
        /// false with strerrmsg set, and the references keep their values.
        /// </summary>
        public static bool DbHTTPCloseHttpRequest(ref HttpWebResponse HTTPResponse,
                                                    ref Stream HTTPStream,
                                                    ref StreamReader HTTPStreamReader,
                                                    ref string strerrmsg)
        {
            try
            {
                if (HTTPStreamReader != null)
                    HTTPStreamReader.Close();

                if (HTTPStream != null)
                    HTTPStream.Close();

                if (HTTPResponse != null)
                    HTTPResponse.Close();

                HTTPStreamReader = null;

                HTTPStream = null;

                HTTPResponse = null;

                return (true);
            }
            catch (Exception dbe)
            {
                strerrmsg = dbe.ToString();

                return (false);
            }
        }

        public static string ReadURLData(string url,
                                        string title,
                                        string charset,
                                        ref string strerrmsg)
        {
            string sdata = "";

            HttpWebResponse HTTPResponse = null;
            Stream HTTPStream = null;
            StreamReader HTTPStreamReader = null;

            // On failure the exception text, if any, is already in strerrmsg and there is nothing
            // to close.
            if(!DataTransport.DbHTTPOpenHttpRequest(url, ref HTTPResponse, ref HTTPStream, ref HTTPStreamReader, ref strerrmsg))
            {
                return (null);
            }


            // The raw stream is passed rather than the reader, so the charset argument decides the
            // decoding. ReadURLStream returns null on a read error.
            sdata = DataTransport.ReadURLStream(HTTPStream, title, charset, ref strerrmsg);

            // The close result is ignored, but a close failure overwrites strerrmsg; the decoded
            // data is still returned.
            DataTransport.DbHTTPCloseHttpRequest(ref HTTPResponse, ref HTTPStream, ref HTTPStreamReader, ref strerrmsg);

            return (sdata); 
        }

        /// <summary>
        /// The stream is read in 2048-byte blocks through one decoder, so a multi-byte character split
        /// across blocks decodes whole. Any charset other than UTF-8 uses the system default code page.
        /// The title argument is not used.
        /// </summary>
        public static string ReadURLStream(Stream HTTPStream,
                                           string title,
                                           string enc,
                                           ref string strerrmsg)
        {
            int nRead = 0;
            int nBuff = 2048;
            byte[] Buffer = new byte[nBuff];
            string sread = "";
            string sout = "";
            // The comparison ignores case, so "utf-8" also selects UTF-8. enc must not be null,
            // because ToUpper runs before the try block.
            Encoding encoding = (enc.ToUpper() == "UTF-8") ? System.Text.Encoding.UTF8 : System.Text.Encoding.Default;
            Decoder decoder = encoding.GetDecoder();
            // Sized from GetMaxCharCount for one full block, so decoding 2048 bytes can never
            // write past the end of the array.
            char[] chars = new char[encoding.GetMaxCharCount(nBuff)];

            try
            {

                while ((nRead = HTTPStream.Read(Buffer, 0, nBuff)) > 0)
                {
                    // The decoder holds back the trailing bytes of an incomplete character and
                    // emits them with the next block. Only the count of chars actually produced
                    // becomes the string.
                    sout = new string(chars, 0, decoder.GetChars(Buffer, 0, nRead, chars, 0));

                    sread += sout;
                }

                return(sread);
            }
            catch (Exception ie)
            {
                strerrmsg = ie.ToString();

                return (null);
            }
        }
    }
}
