/*
 * Represents a folder in a sample hierarchy and generates a seeded tree of them. Each folder
 * points to its parent by ParentId. Generate assigns real ids, while folders added through
 * AddChild get a temporary id from a high range. When such a folder leaves edit mode, its own
 * three-second timer swaps in the next value of the static idCounter, which Generate also uses.
 * The Remove and AddChild commands are static and shared, and ProvideCommands hands both to the
 * context menu, which passes the folder as their parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace HierarchyConverter.Wpf.Sample.ViewModels
{
    public class FolderViewModel : ViewModelBase, IContextMenuProvider,IHierarchyAware 
    {
        /// <summary>
        /// Splitting on spaces, tabs and line breaks with RemoveEmptyEntries drops the blanks that
        /// the verbatim string's line breaks and indentation leave.
        /// </summary>
        private static readonly string[] adjectives = @"Sales IT Support Admin Administration 
			Management Research QA Quality Shipping 
			Installer Upgrades Fixes Planning Testing
			New Secret Secretive Security Finace
			Ecology Environment".Split(new [] { ' ', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        private static readonly string[] nouns = "Team Department Branch Division Group".Split(new [] { ' ', '\n', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Constant seeds make the sequences repeat from run to run: Generator drives the names and
        /// generator drives the parent picks.
        /// </summary>
        public static readonly Random Generator = new Random(12431231);
        /// <summary>
        /// Shared by Generate and timer_Tick. Generate leaves it at 200, so the first temporary id
        /// replaced afterwards becomes 201.
        /// </summary>
        private static int idCounter;
        private static Random generator=new Random(1231);

        private static string BuildName()
        {
            return string.Format("{0} {1}", adjectives[Generator.Next(adjectives.Length)], nouns[Generator.Next(nouns.Length)]);
        }

        /// <summary>
        /// Runs only once per start, because timer_Tick stops it after the first tick.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer() { Interval=TimeSpan.FromSeconds(3) };

        public FolderViewModel()
        {
            timer.Tick += timer_Tick;
        }

        void timer_Tick(object sender, EventArgs e)
        {
            idCounter++;
            Id = idCounter;
            timer.Stop();
        }

        /// <summary>
        /// Builds ids 1..199, so list index i holds Id i+1. Ids 1..10 become roots (ParentId 0).
        /// Every later folder takes its parent from an earlier index, so a parent always has a
        /// smaller id. For example, index 10 picks one of ids 1..10.
        /// </summary>
        public static IList<FolderViewModel> Generate()
        {
            ObservableCollection<FolderViewModel> viewModels = new ObservableCollection<FolderViewModel>();
            idCounter = 1;
            for (; idCounter < 200; idCounter++) 
            {
                FolderViewModel viewModel = new FolderViewModel();
                viewModel.Name=BuildName();
                viewModel.Id = idCounter;
                // Placeholder only, since the two loops below overwrite every folder's ParentId.
                viewModel.ParentId = 1;
                viewModels.Add(viewModel);
            }

            for (int i = 0; i < 10; i++)
            {
                viewModels[i].ParentId = 0;
            }

            for (int i = 10; i < 199; i++)
            {
                // Next(i) returns 0..i-1; for example, index 50 gets the id of one of indexes
                // 0..49, that is ids 1..50.
                viewModels[i].ParentId = viewModels[generator.Next(i)].Id;
            }
            return viewModels;
        }

        private bool isInEditMode;
		public bool IsInEditMode
        {
            get
            {
                return isInEditMode;
            }
            set
            {
                SetProperty("IsInEditMode", ref isInEditMode, value);
                // Runs on every set, even when the value is unchanged and no notification was
                // raised.
                OnIsInEditModeChanged(value);
            }
        }

        private void OnIsInEditModeChanged(bool value)
        {
            // The timer starts only when the folder leaves edit mode with a temporary id; three
            // seconds later timer_Tick replaces that id with a real one.
            if (!value)
            {
                if (IsTempId(Id))
                {
                    timer.Start();
                }
            }
        }

        private string name;
		public string Name
        {
            get 
            { 
                return name; 
            }
            set 
            {
                SetProperty("Name", ref name, value);
            }
        }

		private int id;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                SetProperty("Id", ref id, value);
            }
        }

		private int parentId;
		public int ParentId
        {
            get 
            {
                return parentId; 
            }
            set 
            {
                SetProperty("ParentId", ref parentId, value);
            }
        }

		private bool isExpanded;
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                SetProperty("IsExpanded", ref isExpanded, value);
            }
        }

        public static DelegateCommand<FolderViewModel> Remove =
            new DelegateCommand<FolderViewModel>("Unload", OnRemoveExecute, null);

        private static void OnRemoveExecute(FolderViewModel folder)
        {
            // -1 is the value that FolderConverter passes as the last argument of Initialize.
            folder.ParentId = -1;
        }

        public static DelegateCommand<FolderViewModel> AddChild =
            new DelegateCommand<FolderViewModel>("Add New Item", OnAddChildExecute, null);

        private static void OnAddChildExecute(FolderViewModel folder)
        {
            FolderViewModel viewModel = new FolderViewModel();
            // The temporary id keeps the new folder apart from the ids Generate gave out until
            // timer_Tick replaces it.
            viewModel.Id = GetTempId();
            viewModel.Name = "New Item";
            viewModel.IsInEditMode = true;
            // children is the list stored by SetChildren, so the new folder is added to it
            // directly.
            folder.children.Add(viewModel);
            folder.IsExpanded = true;
        }

        private bool IsTempId(int id)
        {
            // The threshold equals the starting value of safeIdCounter, so every id that GetTempId
            // returns, from int.MaxValue - 10000 upward, tests as temporary.
            return id >= int.MaxValue - 10000;
        }

        private static int safeIdCounter = int.MaxValue - 10000;

        private static int GetTempId()
        {
            return safeIdCounter++;
        }

        public IEnumerable<ICommand> ProvideCommands()
        {
            // Yields the shared static commands, and ContextMenuBuilder pairs each one with this
            // folder as its parameter.
            yield return AddChild;
            yield return Remove;
        }

        public static IList<ICommand> Commands = new List<ICommand>();

        private IList<FolderViewModel> children;

        public void SetChildren(IEnumerable children,object converter)
        {
            // The as cast stores null when the list is not an IList<FolderViewModel>.
            this.children = children as IList<FolderViewModel>;
        }
    }
}
