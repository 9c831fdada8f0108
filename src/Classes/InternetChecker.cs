/*
 * Pings a fixed public host name and reports a connection only when the reply status is Success.
 */
using System.Net.NetworkInformation;
namespace VelteVel.Classes
{
    class InternetChecker
    {
        public static bool CheckForInternetConnection()
        {
            try
            {
                Ping ping = new Ping();
                PingReply reply = ping.Send("www.google.com.pk");
                if (reply.Status.ToString() == "Success")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception, such as a host name that does not resolve, yields false rather
                // than propagating.
                return false;
            }
        }
    }
}
