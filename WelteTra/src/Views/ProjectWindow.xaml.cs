/*
 * Shows a modal window that lists recent projects, with a name filter, sortable columns, two view
 * styles and an optional ad browser panel. The constructor resolves services, builds the map from
 * header text to property and subscribes to messenger tokens: the search token drives DoSearch,
 * and the open-project token closes the window. On Loaded, the filter, the sort-arrow templates
 * and the view buttons are wired up and the ad panel is loaded. On Unloaded, the plugin controller
 * is disposed and all messenger registrations are dropped. Closing the window records Result, then
 * closes the project through the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using WelteTra.ViewModels;
using SelneTro.Bridge;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Plugin;
using SelneTro.UICommon.Infrastructure;
using SelneTro.Translation;
using MVVMLight.Messaging;
using Model = SelneTro.Models.Model;
using RequestEntity = SelneTro.Bridge.RequestEntity;

namespace WelteTra.Views
{
    /// <summary>
    /// Interaction logic for ProjectWindow.xaml
    /// </summary>
    public partial class ProjectWindow : IModalWindow
    {
        /// <summary>
        /// Maps translated column header text to the item property to sort by. It is static, so all
        /// windows share it, and each construction rewrites the same entries.
        /// </summary>
        private static readonly Dictionary<string, string> HeaderDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Holds the header templates that show the sort arrow for each direction. They are filled
        /// from window resources on Loaded, and Sort_Click relies on them being filled first.
        /// </summary>
        private readonly Dictionary<ListSortDirection, DataTemplate> _listDataTemplateDictionary = new Dictionary<ListSortDirection, DataTemplate>();

        private readonly IPluginController _pluginController;

        private readonly ProjectWindowVM _projectViewModule;

        /// <summary>
        /// Ad URL fetched in LoadAdAsync. chpromotion_Click reuses it to restore the ad, and it
        /// stays empty when no ad was offered.
        /// </summary>
        private string _advertUrl = string.Empty;
        private IAdMessageService _advertMessageService;
        private ModelByNameFilter _nameFilter;
        /// <summary>
        /// The header clicked last and its current direction; clicking the same header again flips
        /// the direction.
        /// </summary>
        private GridViewColumnHeader _sortColumn;
        private ListSortDirection _sortDirection;
        private IUserOperateData _userOperateData;

        public ProjectWindow(IPluginController pluginController)
        {
            InitializeComponent();
            _pluginController = pluginController;
            InitService(Application.Current);
            InitTableHeaderMap();
            Loaded += ProjectWindow_Loaded;
            Unloaded += ProjectWindow_Unloaded;
            // Search text sent from elsewhere arrives on this token and filters the list the same
            // way typing does.
            Messenger.Default.Register<string>(this,
                Model.EnumType.MessageTokenType.ProjectWindowToProjectItems, DoSearch);
            Messenger.Default.Register<string>(this, Model.EnumType.MessageTokenType.ProjectWindowToMainWindowOpenProject,
                s => { Close(); });
            // The DataContext is kept, and told about this window, only when it is already a
            // ProjectWindowVM; the Loaded, close and open handlers call into it.
            if (DataContext is ProjectWindowVM projectWindowVM)
            {
                _projectViewModule = projectWindowVM;
                _projectViewModule.CurrentWindow = this;
            }
        }

        protected override Type VMType => typeof(ProjectWindowVM);

        public bool? Result { get; private set; }

        private void InitService(DispatcherObject dispatcher)
        {
            m_logger = dispatcher.GetService<ILog>();
            _userOperateData = Application.Current.GetService<IUserOperateData>();
            _advertMessageService = Application.Current.GetService<IAdMessageService>();
        }

        private void InitTableHeaderMap()
        {
            // Keys go through the translator so that they equal the header text on screen, which
            // is what Sort_Click looks up.
            HeaderDictionary[@"Common_Name"._T()] = @"Name";
            HeaderDictionary[@"ProjectWindow_Date_Modified_Header"._T()] = @"LastEditTime";
            HeaderDictionary[@"ProjectWindow_Size_Header"._T()] = @"Size";
            HeaderDictionary[@"ProjectWindow_Type_Header"._T()] = @"Type";
        }

        public void ShowCheckingOnline(Window window)
        {
            // Asks the bridge for the online-check result; a non-string or empty result ends the
            // method without sending anything.
            var url = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "AppStart.CheckOnlineResult"
            }).Data as string;

            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            m_logger.Log(LogType.INFO, "checking online:" + url);

            // Sends the given window itself as the message payload under the rendered token.
            Messenger.Default.Send<object>(window, Model.EnumType.MessageTokenType.OnCheckingOnlineRendered);
        }

        private void LoadAdAsync()
        {
            // Sizing runs first, so the panel gets its 16:9 size even when no ad is shown.
            SetWebBrowserWidthHeight();
            if (_advertMessageService.AdMessage == null)
            {
                return;
            }
            if (!_advertMessageService.AdMessage.IsThereAMessage)
            {
                return;
            }
            // The panel is made visible before the URL and the plugin are checked, so it stays
            // visible if the browser plugin is absent.
            adLayout.Visibility = Visibility.Visible;
            _advertUrl = _advertMessageService.GetAdMessage();

            if (_pluginController?.BrowserPlugin == null)
            {
                return;
            }
            // The view is created and navigated only once; a view that already exists is reused
            // and is not sent to the new URL.
            if (_pluginController.BrowserPlugin.View == null)
            {
                _pluginController.BrowserPlugin.CreateView();
                _pluginController.BrowserPlugin.RefreshView(_advertUrl);
            }

            m_logger.Log(LogType.INFO,
                "ad browser view create " + (_pluginController?.BrowserPlugin?.View != null ? "success" : "fail") +
                ".");

            // An empty ad URL hides the panel again, even though a view may already have been
            // created.
            if (string.IsNullOrEmpty(_advertUrl))
            {
                adLayout.Visibility = Visibility.Collapsed;
                return;
            }

            if (_pluginController?.BrowserPlugin != null)
            {
                webBrowser.Content = _pluginController.BrowserPlugin.View;
            }
        }

        private void SetWebBrowserWidthHeight()
        {
            // The height is rounded down to a multiple of nine, then the width follows at 16:9.
            // For example, 400 becomes 396, and the width is 396 / 9 * 16 = 704.
            var height = SetWebBrowserHeight(webBrowser.Height);
            webBrowser.Height = height;
            var width = height / 9.0 * 16;
            webBrowser.Width = width;
        }

        private double SetWebBrowserWidth(double width)
        {
            // Steps down by one per recursive call until the value divides by 16 or is not above
            // zero; 100 steps down to 96.
            if (width <= 0)
            {
                return 0;
            }
            if (width % 16 == 0)
            {
                return width;
            }
            return SetWebBrowserWidth(width -= 1);
        }

        /// <summary>
        /// Same recursion with 9: 50 steps down to 45, and zero or a negative value gives 0.
        /// </summary>
        private double SetWebBrowserHeight(double height)
        {
            if (height <= 0)
            {
                return 0;
            }
            if (height % 9 == 0)
            {
                return height;
            }
            return SetWebBrowserHeight(height -= 1);
        }


        private void DoSearch(string keyWords)
        {
            var videoListView = CollectionViewSource.GetDefaultView(lstProducts.ItemsSource) as ListCollectionView;
            if (videoListView == null)
            {
                return;
            }

            // The filter exists only after Loaded, so any search that arrives earlier is dropped.
            if (_nameFilter == null)
            {
                return;
            }
            _nameFilter.NameTxt = keyWords;

            // Refreshing runs _nameFilter.FilterItem over every item again with the new text.
            videoListView.Refresh();
        }

        private void ProjectWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var videoListView = CollectionViewSource.GetDefaultView(lstProducts.ItemsSource) as ListCollectionView;

            if (videoListView != null)
            {
                // Live filtering on Name re-checks an item whenever its Name changes, without a
                // manual Refresh.
                videoListView.IsLiveFiltering = true;
                videoListView.LiveFilteringProperties.Add("Name");
                _nameFilter = new ModelByNameFilter(string.Empty);
                videoListView.Filter = _nameFilter.FilterItem;
            }

            _listDataTemplateDictionary.Clear();
            _listDataTemplateDictionary[ListSortDirection.Ascending] =
                Resources["AscSortHeaderTemplate"] as DataTemplate;
            _listDataTemplateDictionary[ListSortDirection.Descending] =
                Resources["DescSortHeaderTemplate"] as DataTemplate;

            rbtnThumbnail.Click += RbtnView_Click;
            rbtnDetails.Click += RbtnView_Click;

            LoadAdAsync();

            // In promotion mode the ad row is collapsed to zero height after the ad has loaded.
            if (_projectViewModule.IsPromotion)
            {
                layoutGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        private void ProjectWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            _pluginController.Dispose();
            // Removes every token this window registered in the constructor.
            Messenger.Default.Unregister(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            ShowCheckingOnline(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            // The project is closed after the window has gone, whether the user closed it or the
            // open-project message did.
            CloseProject();
            base.OnClosed(e);
        }

        public void CloseProject()
        {
            _projectViewModule.CloseProject();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Reflects only cancellation set before this point; Closing handlers that
            // base.OnClosing runs afterwards do not change Result.
            Result = !e.Cancel;
            base.OnClosing(e);
        }

        private void Sort_Click(object sender, RoutedEventArgs e)
        {
            // Clicks that do not come from a header with a column, such as the padding header, are
            // ignored.
            var columnHeader = e.OriginalSource as GridViewColumnHeader;
            if (columnHeader == null || columnHeader.Column == null)
            {
                return;
            }
            // Clicking the same header toggles the direction; a new header clears the old header's
            // arrow and starts ascending.
            if (_sortColumn == columnHeader)
            {
                _sortDirection = _sortDirection == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
            }
            else
            {
                if (_sortColumn != null && _sortColumn.Column != null)
                {
                    _sortColumn.Column.HeaderTemplate = null;
                }
                _sortColumn = columnHeader;
                _sortDirection = ListSortDirection.Ascending;
            }
            // The arrow is set before the property lookup, so an unmapped header still shows an
            // arrow but leaves the sort unchanged.
            columnHeader.Column.HeaderTemplate = _listDataTemplateDictionary[_sortDirection];
            // The header text must equal a translated key from InitTableHeaderMap; for example,
            // the translated name header gives "Name".
            if (!HeaderDictionary.TryGetValue(_sortColumn.Column.Header.ToString(),
                out var sortBy))
            {
                m_logger.Log(LogType.WARN,
                    "Sorting failed，Column name not found:" + _sortColumn.Column.Header + " Corresponding properties");
                return;
            }
            var view = sender as ListView;
            if (view == null)
            {
                return;
            }
            var dataView = CollectionViewSource.GetDefaultView(view.ItemsSource);
            // Clearing first keeps a single sort key, so sorting by a second column replaces the
            // old sort instead of adding to it.
            dataView.SortDescriptions.Clear();
            dataView.SortDescriptions.Add(new SortDescription(sortBy, _sortDirection));
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Reads the view model's SearchTxt rather than the text of the box that raised the
            // event.
            DoSearch(_projectViewModule.SearchTxt);
        }

        private void chpromotion_Click(object sender, RoutedEventArgs e)
        {
            // When checked, the ad is hidden: row 0 collapses, the view is detached, the browser
            // goes to a fixed page and the choice is recorded.
            if (chpromotion.IsChecked.GetValueOrDefault())
            {
                layoutGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                webBrowser.Content = null;
                _pluginController.BrowserPlugin?.RefreshView("https://about.html");
                _userOperateData.GeneralOperate("Hide Ad", "Hide Ad", false);
            }
            else
            {
                // When unchecked, row 0 returns to a fixed 1000 pixels; the view is put back and
                // navigated again only if an ad URL was fetched.
                layoutGrid.RowDefinitions[0].Height = new GridLength(1000, GridUnitType.Pixel);
                if (!string.IsNullOrEmpty(_advertUrl))
                {
                    webBrowser.Content = _pluginController.BrowserPlugin?.View;
                    _pluginController.BrowserPlugin?.RefreshView(_advertUrl);
                    _userOperateData.GeneralOperate("Display Ad", "Display Ad", false);
                }
            }
        }


        /// <summary>
        /// A double-click on a recent project opens it; the first click has made it the selected
        /// item.
        /// </summary>
        private void ProjectItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _projectViewModule.OpenProject.Execute(null);
        }

        private void RbtnView_Click(object sender, RoutedEventArgs e)
        {
            // The checked radio button picks the list style by resource key; FindResource throws
            // if that key is missing.
            if (rbtnThumbnail.IsChecked.GetValueOrDefault())
            {
                lstProducts.Style = FindResource("ThumbnailGridViewStyle") as Style;
            }
            else if (rbtnDetails.IsChecked.GetValueOrDefault())
            {
                lstProducts.Style = FindResource("ListGridViewStyle") as Style;
            }
        }

        #region IModalWindow member

        void IModalWindow.Show()
        {
            // Routes IModalWindow callers to the window's ordinary modeless Show.
            base.Show();
        }

        #endregion
    }

    /// <summary>
    /// Case-insensitive substring filter on RecentProjectModel.Name. It is kept across searches so
    /// that NameTxt can change and the view can refresh.
    /// </summary>
    internal class ModelByNameFilter
    {
        public ModelByNameFilter(string nameTxt)
        {
            NameTxt = nameTxt;
        }

        public string NameTxt { get; set; }

        public bool FilterItem(object item)
        {
            // Null or empty text shows every item, including items that are not
            // RecentProjectModel.
            if (string.IsNullOrEmpty(NameTxt))
            {
                return true;
            }
            // Both sides are lower-cased, so "Demo" matches "my demo file"; other item types are
            // hidden while text is set.
            return item is RecentProjectModel project &&
                   project.Name.ToLower().Contains(NameTxt.ToLower());
        }
    }
}
