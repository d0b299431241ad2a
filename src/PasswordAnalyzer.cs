using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.IO;


/// <summary>
/// Uses the k-anonymity range API: only the first 5 hex characters of the SHA-1 are sent, and the
/// match is made locally.
/// </summary>
public class PasswordAnalyzer : MonoBehaviour
{
    /*
        Checks the Password with checkword against the HaveIBeenPwned-Database online

        returns the count of pwned sites the password was found in,
        -1 in case the connection failed and
        0 if the password is not pwned
    */
    public static int CheckHIBP(string password)
    {

        SHA1Managed sha1 = new SHA1Managed();
        var hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(password));

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            sb.Append(hashBytes[i].ToString("x2"));
        }
        string hash = sb.ToString();

        string result = "";
        // DownloadString blocks the calling thread and throws on network failure, so that failure
        // surfaces as an exception rather than as -1.
        using (WebClient wc = new WebClient())
        {
            result = wc.DownloadString(GameConfiguration.GameSettings.GameConfig.PWNED_PASSWORDS_RANGE_URL + hash.Substring(0, 5));
            Debug.Log("HIBP: " + result);
        }
        if (result.Equals(""))
        {
            /*Connection failed*/
            return -1;
        }
        else
        {
            var strReader = new StringReader(result);
            // The API lists hash suffixes in uppercase, while the local hash is written with "x2"
            // as lowercase, hence ToUpper.
            var hashSuffix = hash.Substring(5).ToUpper();
            while (true)
            {
                string line = strReader.ReadLine();
                if (line == null)
                    break;
                if (line.StartsWith(hashSuffix))
                {
                    // Each line reads SUFFIX:COUNT, for example
                    // "0018A45C4D1DEF81644B54AB7F969B88D65:10" gives 10.
                    string[] parts = line.Split(':');
                    Debug.Log(int.Parse(parts[1]));
                    return int.Parse(parts[1]);
                }
            }
        }
        return 0;
    }
}
