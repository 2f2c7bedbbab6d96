/*
 * Looks up a text encoding by name, returning UTF-8 when the lookup throws.
 */
namespace System.Text
{
    public class Charset
    {
        public static Encoding forName(string name)
        {
            try
            {
                return Encoding.GetEncoding(name);
            }
            catch
            {
                // Any exception, including a null or unknown name, yields UTF-8.
                return Encoding.UTF8;
            }
        }
    }
}
