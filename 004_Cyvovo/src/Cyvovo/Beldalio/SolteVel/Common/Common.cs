/*
 * Builds a new string from only those characters of txt that r matches when tested one at a time,
 * so "a1b2" with a digit pattern gives "12".
 */
using System.Text.RegularExpressions;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    class Common
    {
        public static string RemoveEverythingButMatching(string txt, Regex r)
        {
            string onlyNumbers = "";
            foreach (char c in txt)
            {
                if (r.IsMatch(c + ""))
                {
                    onlyNumbers += c;
                }
            }
            return onlyNumbers;
        }
    }
}
