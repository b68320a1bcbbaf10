/*
 * Declares an empty helper class that has only a parameterless constructor.
 */
using Java.IO;
using Android.Graphics;
using Android.Content.Res;
using Android.Content;

namespace BRIRIBEX.Droid
{
    class AndroidImageHelper
    {
        public AndroidImageHelper()
        {

        }
    }
}
