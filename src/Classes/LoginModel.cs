/*
 * Holds one set of login values (id, username, password, inspector id and role) in static
 * properties that any part of the application can read and write.
 */
namespace VelteVel.Classes
{
    static class LoginModel
    {
        public static string ID { get; set; }       // UserId  
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static int InspectorId {get;set;}
        public static string Role { get; set; }
        
    }
}
