using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
namespace Authen {
    class Test {
        static bool vAuthen;
        public static int AddInteger(int Value1, int Value2) {
            MessageBox.Show("Add Integers: " + Value1 + " " + Value2);
            return (Value1 + Value2);
        }
        public static double AddDouble(double Value1, double Value2) {
            MessageBox.Show("AddDouble: " + Value1 + " " + Value2);
            return Value1 + Value2;
        }
        public static string AddDoubleString(double Value1, double Value2) {
            MessageBox.Show("AddDoubleString: " + Value1 + " " + Value2);
            return "" + (Value1 + Value2);
        }
        public static bool SendLine([MarshalAs(UnmanagedType.LPWStr)]string token, [MarshalAs(UnmanagedType.LPWStr)]string msg)
        {
            // The notice shows only on the first call while vAuthen is false; a successful login
            // sets the static flag and suppresses it.
            if (!vAuthen)
            {
                MessageBox.Show("Free DLL From Sample Maker Email : maker@example.com");
                vAuthen = true;
            }
            try
            {
                string sURL;
                sURL = "https://notify-api.line.me/api/notify";

                HttpWebRequest wrGETURL;
                wrGETURL = (HttpWebRequest)WebRequest.Create(sURL);

                // A null msg is sent as an empty message; escaping keeps & and = inside the text
                // from splitting the form body.
                string data = string.Format("message={0}", Uri.EscapeDataString(msg ?? ""));


                byte[] fileToSend = Encoding.UTF8.GetBytes(data);


                wrGETURL.Method = "POST";


                wrGETURL.ContentType = "application/x-www-form-urlencoded";
                // ContentLength counts UTF-8 bytes, not characters, and must be set before
                // GetRequestStream.
                wrGETURL.ContentLength = fileToSend.Length;

                wrGETURL.Headers.Add("Authorization", "Bearer " + token);

                using (System.IO.Stream reqStream = wrGETURL.GetRequestStream())
                {
                    reqStream.Write(fileToSend, 0, fileToSend.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)wrGETURL.GetResponse())
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    // The body is read and dropped; a non-success status throws from GetResponse,
                    // so the call returns false.
                    sr.ReadToEnd();
                }
            }
            catch (System.Exception err)
            {
                Console.WriteLine(err.ToString());
                return false;
            }
            return true;
        }
        public static bool logout([MarshalAs(UnmanagedType.LPWStr)]string account, [MarshalAs(UnmanagedType.LPWStr)]string MTinform) {
            // Each call builds a new client, so cookies from login are never sent with logout.
            using (CookieAwareWebClient client = new CookieAwareWebClient())
            try {
                string link = "http://auth.example/logout.php";
                string fields = "account=" + account + "&MTinform=" + MTinform;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(link, fields);
            } catch (System.Exception e) {
                MessageBox.Show(e.Message);
                return false;
            }
            return true;
        }
        public static bool login([MarshalAs(UnmanagedType.LPWStr)]string account, [MarshalAs(UnmanagedType.LPWStr)]string MTinform) {
            CookieAwareWebClient client = new CookieAwareWebClient();
            string result;
            try {
                string link = "http://auth.example/authen.php";
                string fields = "account=" + account + "&MTinform=" + MTinform;
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                result = client.UploadString(link, fields);
            } catch (System.Exception e) {
                MessageBox.Show(e.Message);
                return false;
            }
            // vAuthen needs the reply to be exactly "\nOK", while the return value accepts any
            // reply that starts with it, so "\nOK extra" returns true and leaves vAuthen false.
            if (result == "\nOK") {
                vAuthen = true;
            } else {
                vAuthen = false;
            }
            return result.StartsWith("\nOK");
        }
        public static string returnString(string Input) {
            TimeZone localZone = TimeZone.CurrentTimeZone;
            DateTime gmtTime = localZone.ToUniversalTime(DateTime.Now);
            if (vAuthen) {
                // Shifts UTC by a fixed seven hours and returns an empty string unless vAuthen is
                // set.
                return gmtTime.AddHours(7).ToString("yyyy.MM.dd HH:mm");
            } else {
                return "";
            }
        }
        private static string GetTime() {
            TimeZone localZone = TimeZone.CurrentTimeZone;
            DateTime gmtTime = localZone.ToUniversalTime(DateTime.Now);
            return gmtTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public static string Get_Calendar(string country) {
            string result;
            try {
                string link = "http://calendar.example/getdata.php";
                // datetime is the current UTC time as yyyy-MM-dd HH:mm:ss; only country is
                // escaped.
                string fields = "country=" + Uri.EscapeDataString(country) + "&datetime=" + GetTime();
                using (var wb = new WebClient()) {
                    wb.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    result = wb.UploadString(link, fields);
                }
            } catch {
                // Any failure becomes the literal "Error", the same text a server reply of "Error"
                // would give.
                return "Error";
            }
            // Only the text before the first "||" is kept, so "a||b" gives "a"; a reply without it
            // is returned whole.
            int separator = result.IndexOf("||");
            if (separator < 0) {
                return result;
            }
            return result.Substring(0, separator);
        }
        static double ReturnDouble2() {
            return 4.5;
        }
        [return: MarshalAs(UnmanagedType.LPWStr)]
        public static string CreateMD5([MarshalAs(UnmanagedType.LPWStr)]string input) {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            // Each byte becomes two uppercase hex digits, so the 16-byte hash gives 32 characters.
            for (int i = 0; i < hash.Length; i++) {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
