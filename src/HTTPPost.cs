namespace DraleVan {
    using System.Net;
    using System.Text;
    using System.IO;
   
    /// <summary>
    /// Class to handle HTTP Post requests
    /// </summary>
    public class HTTPPost {

        /// <summary>
        /// Handles an HTTP Post
        /// </summary>
        /// <param name="page">The page to post to</param>
        /// <param name="postStr">The HTTP Post data</param>
        /// <returns>The result of the post</returns>
        public static string Post( string page, string postStr ) {
            // Only a WebException turns into "error". Other exceptions reach the caller. Callers
            // treat "error" like any answer other than "1".
            string responseStr = "";

            try {
                Logging.Log(5, string.Format("About to post to {0}/{1}?{2}", Config.WebRoot, page, postStr));
                // Create a POST request
                HttpWebRequest postRequest = (HttpWebRequest) WebRequest.Create(string.Format("{0}/{1}", Config.WebRoot, page));

                postRequest.Method = "POST";
                // The body is encoded as ASCII below, so postStr must already be URL-encoded.
                // Non-ASCII characters are sent as '?'.
                postRequest.ContentType = "application/x-www-form-urlencoded";

                // Get the post as a byte stream
                byte[] postStreamEncoding = Encoding.ASCII.GetBytes(postStr);

                // Write the post to the request
                Stream outputStream = postRequest.GetRequestStream();
                outputStream.Write(postStreamEncoding, 0, postStreamEncoding.Length);
                // The request stream must be closed before GetResponse so that the whole body has
                // been sent.
                outputStream.Close();

                Logging.Log(5, string.Format("Getting response from {0}", page));

                // Get the response
                HttpWebResponse postResponse = (HttpWebResponse) postRequest.GetResponse();
                
                // Grab the response stream
                Stream responseStream = postResponse.GetResponseStream();

                // Get the raw result out of the response's stream
                StreamReader responseReader = new StreamReader(responseStream);
                responseStr = responseReader.ReadToEnd();

                // Close the stream readers
                responseReader.Close();
                responseStream.Close();
            } catch (WebException wex) {
                Logging.Log(1, string.Format("Error posting to {0} : {1}", page, wex.ToString()));

                // Return that there was an error as the result
                responseStr = "error";
            }

            return responseStr;
        }
    }
}
