/*
 * Checks that Navigate encodes chosen properties of an object into the target page's query, and
 * that FindParameterValue and FindNavigationParameter read them back from the arrived page's
 * NavigationContext. Item supplies the values, DetailPage is the empty target, and DetailViewModel
 * only passes its services to TypedViewModelBase so that TestLocator can create it.
 */
using System.Windows.Navigation;
using DalsaBex.BaseClasses;
using DalsaBex.Interfaces;
using Microsoft.Phone.Controls;
using Xunit;

namespace DalsaBex.Tests
{
    public class Item
    {
        public string Id { get; set; }
        public string Tag { get; set; }
        public int Count { get; set; }
    }

    public class DetailPage : PhoneApplicationPage
    {
    }

    public class DetailViewModel : TypedViewModelBase<TestRepository>
    {
        public DetailViewModel(TestRepository repository, IDispatcher dispatcher, INavigation navigation)
            : base(repository, dispatcher, navigation)
        {
        }
    }

    public class NavigationTests
    {
        [Fact]
        public void NavigateBuildsTheQueryThatFindParameterValueReadsBack()
        {
            Phone.NewApp();
            var viewModel = new TestLocator().CurrentViewModel<DetailViewModel>();
            var item = new Item { Id = "5", Tag = "a&b" };

            viewModel.Navigation.Navigate(typeof(DetailPage),
                NavigationParameter<Item, string>.Create(item, x => x.Id),
                NavigationParameter<Item, string>.Create(item, x => x.Tag));

            var page = Phone.WaitFor(() => Phone.Frame.Content as DetailPage);
            // The target is the page type's XAML in the test assembly; each parameter is named
            // after its property and its value is URL-escaped, so the & in Tag becomes %26.
            Assert.Equal("/DalsaBex.Tests;component/DetailPage.xaml?Id=5&Tag=a%26b", Phone.Frame.CurrentSource.OriginalString);
            NavigationContext context = page.NavigationContext;
            Assert.Equal("a&b", viewModel.Navigation.FindParameterValue<Item, string>(context, x => x.Tag, s => s));
            Assert.Equal("5!", viewModel.Navigation.FindParameterValue<Item, string>(context, x => x.Id, s => s + "!"));
            Assert.Equal("5", viewModel.Navigation.FindNavigationParameter<Item, string>(context, x => x.Id).Value);
            // Count was never sent, so the value lookup falls back to 0 and the parameter lookup
            // returns null.
            Assert.Equal(0, viewModel.Navigation.FindParameterValue<Item, int>(context, x => x.Count, int.Parse));
            Assert.Null(viewModel.Navigation.FindNavigationParameter<Item, int>(context, x => x.Count));
        }
    }
}
