/*
 * Defines the SQLite row types for push tokens and login credentials, each keyed by an
 * auto-incrementing integer ID.
 */
using SQLite;
using Xamarin.Forms;

namespace XamarinForms.SQLite
{
    public class token_01
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
       
        public string Token { set; get; }
        
    }
    public class login_01
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        public string username { set; get; }
        public string password { set; get; }
    }
}
