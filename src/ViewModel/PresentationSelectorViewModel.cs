/*
 * Holds the state of one row in the settings page's presentation list, built from a stored
 * presentation and the id of the main presentation. The constructor works out which of the load,
 * update, open, radio and checkbox controls apply, and the update size, from the loaded version
 * and the versions offered. Only the main-presentation flag and the portfolio flag notify the UI.
 * Changing either asks ParentModel to save the settings after a delay. GoIntoPresentation,
 * OnShowCheckbox and DoubleClicked are declared but not raised here.
 */
using Presentation_App.Business;
using Presentation_App.Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace Presentation_App.ViewModel;
        public class PresentationSelectorViewModel: BindableObject    
        { 
            /// <summary>
            /// The plain auto-properties below raise no change notification, so the UI only reads
            /// their values when the binding context is set. IsMainPresentation and
            /// ShowInProductPortfolio notify, and have the settings saved when they change.
            /// </summary>
            public event EventHandler? GoIntoPresentation;
            public event EventHandler? OnShowCheckbox;
            public event EventHandler? DoubleClicked;
            public ICommand? OpenCommand { get; set; }
            #region Properties
                
                private bool isMainPresentation;
                public bool IsMainPresentation
                {
                    get => isMainPresentation;
                    set {
                        // Returning early on an unchanged value stops a two-way binding's echo
                        // from raising a second notification and a second save.
                        if (isMainPresentation == value) return;
                        isMainPresentation = value;
                        OnPropertyChanged();
                        // With no parent set, the change is kept but not saved. The constructor
                        // assigns this before ParentModel can be set, so building a row never
                        // triggers a save.
                        ParentModel?.SaveCurrentSettingsDelayed();
                    }
                }
                public bool HasFiles { get; set; }
                public bool ShowCheckbox { get; set;}
                public bool ShowRadioButton { get; set;}
		        public bool ShowLoadButton { get; set;}
                private bool showInProductPortfolio;
                public bool ShowInProductPortfolio
                {
                    get => showInProductPortfolio;
                    set {
                        if (showInProductPortfolio == value) return;
                        showInProductPortfolio = value;
                        OnPropertyChanged();
                        ParentModel?.SaveCurrentSettingsDelayed();
                    }
                }
                public bool ShowOpenButton { get; set; } 
                /// <summary>
                /// Defaults to true for rows made with the parameterless constructor. The other
                /// constructor replaces it.
                /// </summary>
                public bool ShowUpdateButton { get; set; } = true; 
                public required string Name { get; set; } 
                public int Status { get; set; } 
                /// <summary>
                /// Converts 2 into a uniform Thickness of 2 on every side.
                /// </summary>
                public Thickness Margin { get; set; } = 2;
                public string TotalUpdateSize { get; set; } = "0 kB";
                public string PresentationId { get; set; }
                public int? Position { get; set; }
                public List<VersionInfo> Versions { get; set; } = new List<VersionInfo>();
                public int VersionLoaded { get; set; }
                public string VersionNameLoaded { get; set; }
                /// <summary>
                /// The versions offered above the loaded one.
                /// </summary>
                public List<VersionInfo> NewVersions => Versions.Where(i => i.Version > VersionLoaded).ToList();
                public SettingsPageViewModel ParentModel { get; set; }
            #endregion

            #region Constructors
                /// <summary>
                /// For the rows read from getInfo.json.
                /// </summary>
                public PresentationSelectorViewModel()
                {
                }

                /// <summary>
                /// A row of the settings page, from the stored presentation and the stored main id.
                /// </summary>
                [SetsRequiredMembers]
                public PresentationSelectorViewModel(PresentationDataLocal.Presentation presentation, string mainPresentationId)
                {
                    PresentationId = presentation.PresentationId;
                    Name = presentation.Name;
                    Position = presentation.Position;
                    ShowInProductPortfolio = presentation.ShowInProductPortfolio;
                    VersionLoaded = presentation.VersionLoaded;
                    VersionNameLoaded = presentation.VersionNameLoaded;
                    // A missing list becomes empty, so NewVersions and the sums below do not throw
                    // on null.
                    Versions = presentation.Versions ?? new List<VersionInfo>();

                    IsMainPresentation = PresentationId == mainPresentationId;
                    HasFiles = DirectoryManager.HasFiles(PresentationId);
                    // Reads NewVersions once, because each read filters the whole list again.
                    var newVersions = NewVersions;
                    // A VersionLoaded of 0 means nothing is loaded yet, so there is something to
                    // download. Because the two conditions use 0 and greater than 0, the load and
                    // update buttons never apply together.
                    ShowLoadButton = VersionLoaded == 0 && newVersions.Any();
                    ShowUpdateButton = VersionLoaded > 0 && newVersions.Any();
                    // One chained assignment, so the open button, the radio button and the
                    // checkbox all follow HasFiles.
                    ShowOpenButton = ShowRadioButton = ShowCheckbox = HasFiles;
                    // Adds up the SizeKb of the new versions only, so versions already loaded do
                    // not count towards the size shown.
                    TotalUpdateSize = FileHelper.GetFileSize(newVersions.Sum(i => i.SizeKb));
                }
            #endregion
        }
