/*
 * Backs an about page whose buttons hand off to phone launchers. Two buttons open an email
 * composer: one prefilled with a fixed recommendation subject and body, the other addressed to a
 * fixed mailbox. The other buttons open the web browser at fixed pages, and one goes back. Most
 * handlers wrap the launch in a try whose empty catch drops any exception, so a failed launch
 * leaves the page as it is.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;

namespace RendaNo
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();
        }

        private void ShareThis_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only Subject and Body are set, so the user chooses the recipient in the
                // composer.
                EmailComposeTask emailcomposer = new EmailComposeTask();


                emailcomposer.Subject = "推荐：指南针软件";
                emailcomposer.Body = "Hi!我正在使用一个非常方便的Windows phone 7小软件：“简易指南针”,户外人工必备！下载地址——http://www.immmooo.example/";
                emailcomposer.Show();
            }
            catch
            {
 
            }
        }

        private void CommentUs_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other launch handlers, this one has no try, so an exception from Show
            // reaches the caller.
            WebBrowserTask webBrowserTask = new WebBrowserTask();
            webBrowserTask.URL = @"http://www.immmooo.example";
            webBrowserTask.Show();

        }

        private void MoreRALTADOR_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                // Opens the same address as CommentUs_Click and immmooo_Click.
                webBrowserTask.URL = @"http://www.immmooo.example";
                webBrowserTask.Show();
            }
            catch
            {
                
            }
        }

        private void csmmmooo_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                EmailComposeTask emailcomposer = new EmailComposeTask();


                // Only To is set here; the subject and body are left for the user.
                emailcomposer.To = "cs@raltador.example";

                emailcomposer.Show();
            }
            catch
            {
 
            }
        }

        private void immmooo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://www.immmooo.example";
                webBrowserTask.Show();
            }
            catch
            {
 
            }
        }

        /// <summary>
        /// button1_Click to button5_Click each open one fixed public profile or feed page and share
        /// the same try-and-ignore shape.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://www.flickr.com/photos/immmooo/";
                webBrowserTask.Show();
            }
            catch
            {
                
            }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://feeds.feedburner.com/raltador";
                webBrowserTask.Show();
            }
            catch
            {

            }
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://www.youtube.com/user/iRALTADOR";
                webBrowserTask.Show();
            }
            catch
            {

            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://www.facebook.com/pages/RALTADOR/27647920465";
                webBrowserTask.Show();
            }
            catch
            {

            }
        }

        private void button5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.URL = @"http://www.twitter.com/immmooo";
                webBrowserTask.Show();
            }
            catch
            {

            }
        }

        private void back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // GoBack throws when there is no page to return to; the empty catch turns that
                // case into a no-op.
                NavigationService.GoBack();
            }
            catch
            {
                
            }
        }
    }
}
