/*
 * Code-behind for the main page, which only loads its XAML-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BRIRIBEX
{
    public partial class MainPage : ContentPage
    {
       public MainPage()
        {
            InitializeComponent();
        }
       
    }
   
}
