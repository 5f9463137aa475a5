using Presentation_App.Business;
using System.Windows.Input;
using Windows.System;

namespace Presentation_App.ViewModel;
        public class PresentationSelectorViewModel: BindableObject    
        { 
            /// <summary>
            /// The plain auto-properties below raise no change notification, so the UI only reads
            /// their values when the binding context is set.
            /// </summary>
            public event EventHandler? GoIntoPresentation;
            public event EventHandler? OnShowCheckbox;
            public event EventHandler? DoubleClicked;
            public ICommand? OpenCommand { get; set; }
            #region Properties
                
                public bool IsMainPresentation { get; set; }
                public bool HasFiles { get; set; }
                public bool ShowCheckbox { get; set;}
                public bool ShowRadioButton { get; set;}
		        public bool ShowLoadButton { get; set;}
                public bool ShowInProductPortfolio { get; set; }
                public bool ShowOpenButton { get; set; } 
                /// <summary>
                /// This starts as true, so the update panel shows unless it is cleared before the
                /// item is bound.
                /// </summary>
                public bool ShowUpdateButton { get; set; } = true; 
                public required string Name { get; set; } 
                public int Status { get; set; } 
                /// <summary>
                /// Both rows of the item bind to this value; 2 becomes a uniform Thickness on every
                /// side.
                /// </summary>
                public Thickness Margin { get; set; } = 2;
                /// <summary>
                /// This text fills the Update and Download button captions, for example "Update (0
                /// kB)".
                /// </summary>
                public string TotalUpdateSize { get; set; } = "0 kB";
            #endregion
        }
