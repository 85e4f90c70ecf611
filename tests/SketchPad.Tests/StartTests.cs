/*
 * Checks the start page's first state, that each app-bar entry opens its page and Back returns to
 * the same MainPage instance, and the About page's text. Each test begins from the fresh first run
 * that the base constructor sets up.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Xunit;

namespace SketchPad.Tests
{
    /// <summary>The start page with its app bar, the pages it opens, About.</summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void StartShowsMainPageWithItsAppBar()
        {
            Assert.IsType<MainPage>(Page);
            Assert.Same(App.RootFrame, App.RootVisual);
            // Assert.Equal compares the sequences item by item, so reordering either app-bar list
            // fails this test.
            Assert.Equal(new[] { "Settings", "Undo", "Redo", "Zoom" }, Page.ApplicationBar.Buttons.Select(b => b.Text));
            Assert.Equal(new[] { "Bg Color", "Save", "Clear", "About" }, Page.ApplicationBar.MenuItems.Select(m => m.Text));
            // With no stroke drawn yet, neither history button may be enabled.
            Assert.False(AppBar("Undo").IsEnabled);
            Assert.False(AppBar("Redo").IsEnabled);
        }

        [Theory]
        [InlineData("Settings", typeof(ToolboxPage))]
        [InlineData("Bg Color", typeof(SetBgColorPage))]
        [InlineData("Save", typeof(SavePage))]
        [InlineData("About", typeof(AboutPage))]
        public void AppBarOpensItsPageAndBackReturnsToTheSameMainPage(string item, Type page)
        {
            var main = Page;
            AppBar(item).PerformClick();
            Assert.IsType(page, Page);
            App.RootFrame.GoBack();
            // Assert.Same rather than IsType: Back must restore the existing MainPage object, not
            // a new one, and its app bar must still hold all four buttons.
            Assert.Same(main, Page);
            Assert.Equal(4, Page.ApplicationBar.Buttons.Count);
        }

        [Fact]
        public void AboutShowsTheAppNameVersionAndChangelog()
        {
            AppBar("About").PerformClick();
            Assert.Equal("About", Find<TextBlock>("PageTitle").Text);
            Assert.Equal("Sketchpad", Find<TextBlock>("ApplicationTitle").Text);
            Assert.Equal("1.0.4", Find<TextBlock>("versionText").Text);
            Assert.StartsWith("v1.0.3 Improved performance drawing", Find<TextBlock>("changelogText").Text);
        }
    }
}
