using System.Windows;
using System.Windows.Navigation;
using DalsaBex.Social;
using Microsoft.Phone.Controls;

namespace DalsaBex.Security.Pages
{
    /// <summary>
    /// A sign-in screen: its browser signs in with the network, the signed-in user is stored and the
    /// page goes back; a failed sign-in goes back leaving the user signed out.
    /// </summary>
    public abstract class SignInPage : PhoneApplicationPage
    {
        private readonly WebBrowser browser = new WebBrowser();

        protected SignInPage()
        {
            Content = browser;
        }

        protected abstract ISocial CreateNetwork();

        protected abstract void StoreUser(ISocialProfile profile);

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            var network = CreateNetwork();
            network.AuthenticationCompleted += (sender, args) => Dispatcher.BeginInvoke(() =>
            {
                if (args.Parameter1)
                    StoreUser(network.Profile);
                ((PhoneApplicationFrame)Application.Current.RootVisual).GoBack();
            });
            network.Authenticate(browser);
        }
    }
}
