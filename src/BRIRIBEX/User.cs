/*
 * Holds a username and password pair and checks it against fixed credentials.
 */
using System;
namespace BRIRIBEX
{
    class User
    {
        public string Username
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }

        public User()
        {
        }
        public User(string Username, string Password) 
        {
            this.Username = Username;
            this.Password = Password;
        
        }

        /// <summary>
        /// Returns true only when both values equal "A". A null Username throws; a null Password
        /// throws only when Username is "A", because || short-circuits.
        /// </summary>
        public bool CheckInformation()
        {
            if (!Username.Equals("A") || !Password.Equals("A"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
