/*
 * Holds the bindable state of one incentive row, raising a change notification from each bound
 * property setter except ForceQty's. It derives a text colour and an EnableForceQty flag from
 * ForceQty and from the purchased selection. The constructor stores the theme and translation
 * service and registers two handlers with the base view model: one under IncentiveQty that
 * remembers a quantity, and one under IncentivePurchasedSelected that zeroes or restores that
 * quantity. The remembered value lets a row return to its earlier quantity after it has been set
 * to zero.
 */
using Dorviro.Mobile.Core.Services.Common;
using Dorviro.Mobile.Core.ViewModels;
using Dorviro.Mobile.Logic.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Interview.Conclusion
{
    public class IncentiveModel : BindableViewModel
    {
        #region Variables
        /// <summary>
        /// Holds the first nonzero IncentiveQty that the IncentiveQty handler sees. While the
        /// quantity is zero it stays zero, so the handler keeps trying. Once it is set, nothing
        /// resets it, so later quantity changes don't replace it.
        /// </summary>
        private int givenIncentives;
        private int _id;

        public ITranslationService T { get; set; }
        public int Id
        {
            get { return _id; }
            set { _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _incentiveName;

        public string IncentiveName
        {
            get { return _incentiveName; }
            set { _incentiveName = value;
                OnPropertyChanged("IncentiveName");
            }
        }

        private string _incentiveCode;

        public string IncentiveCode
        {
            get { return _incentiveCode; }
            set { _incentiveCode = value;
                OnPropertyChanged("IncentiveCode");
            }
        }

        private int _incentivePurchasedSelected;

        public int IncentivePurchasedSelected
        {
            get { return _incentivePurchasedSelected; }
            set { _incentivePurchasedSelected = value;
                OnPropertyChanged("IncentivePurchasedSelected");
            }
        }

        private int _incentiveQty;

        public int IncentiveQty
        {
            get { return _incentiveQty; }
            set { _incentiveQty = value;
                OnPropertyChanged("IncentiveQty");
            }
        }

        private bool _forceQty;

        /// <summary>
        /// Set after construction (object initializer), so the colour and EnableForceQty the
        /// constructor gives are set again here for the row's own value.
        /// </summary>
        public bool ForceQty
        {
            get { return _forceQty; }
            // This setter raises no notification for ForceQty itself; the two derived properties
            // it sets raise their own.
            set
            {
                _forceQty = value;
                EnableTextColor = value ? Theme.DisabledTextColor : Theme.AccentColor;
                EnableForceQty = !value;
            }
        }

        private string _incentiveYes;

        public string IncentiveYes
        {
            get { return _incentiveYes; }
            set { _incentiveYes = value;
                OnPropertyChanged("IncentiveYes");
            }
        }

        private string _incentiveNo;

        public string IncentiveNo
        {
            get { return _incentiveNo; }
            set { _incentiveNo = value;
                OnPropertyChanged("IncentiveNo");
            }
        }

        private Color _segmentColor;
        public Color SegmentColor
        {
            get { return _segmentColor; }
            set
            {
                _segmentColor = value;
                OnPropertyChanged("SegmentColor");
            }
        }

        private Color _enableTextColor;

        public Color EnableTextColor
        {
            get { return _enableTextColor; }

            set
            {
                _enableTextColor = value;
                OnPropertyChanged("EnableTextColor");
            }
        }

        private bool _enableForceQty;

        public bool EnableForceQty
        {
            get { return _enableForceQty; }

            set
            {
                _enableForceQty = value;
                OnPropertyChanged("EnableForceQty");
            }
        }

        public ThemeService Theme { get; set; }

        #endregion

        public IncentiveModel(ThemeService theme, ITranslationService translationService) : base()
        {
            T = translationService;
            Theme = theme;

            // ForceQty still holds its default false at this point, so the else branch is the one
            // that runs.
            if (ForceQty)
            {
                EnableTextColor = theme.DisabledTextColor;
                EnableForceQty = false;
            }
            else
            {
                EnableTextColor = theme.AccentColor;
                EnableForceQty = true;
            }

            RegisterChange(nameof(IncentiveQty), new Func<Task>[]
            {
                () =>
                {
                    // For example, if IncentiveQty becomes 3, givenIncentives becomes 3; a later
                    // change to 0 or to 5 leaves it at 3.
                    if(givenIncentives == 0)
                    {
                        givenIncentives = IncentiveQty;
                    }

                    return Task.FromResult(0);
                }
            });

            RegisterChange(nameof(IncentivePurchasedSelected), new Func<Task>[] {
                () =>
                {
                    // A selection of 0 restores the remembered quantity and a selection of 1
                    // zeroes it; any other value changes nothing.
                    if(IncentivePurchasedSelected == 0)
                    {
                        // The updates are queued to the UI thread, so they apply after this
                        // handler has already returned.
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            IncentiveQty = givenIncentives;
                            // A forced-quantity row keeps the colour and flag that its ForceQty
                            // setter gave it.
                            if(!ForceQty)
                            {
                                EnableTextColor = theme.LeftTextColor;
                                EnableForceQty = false;
                            }
                        });
                    }
                    else if (IncentivePurchasedSelected == 1)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Setting the quantity to zero leaves givenIncentives unchanged once
                            // it is nonzero. For example, 3 becomes 0 here, and selecting 0
                            // afterwards brings back 3.
                            IncentiveQty = 0;
                            EnableTextColor = theme.DisabledTextColor;
                            EnableForceQty = true;
                        });
                    }

                    // The handler does all its work synchronously and returns an already completed
                    // task.
                    return Task.FromResult(0);
                }
            });
        }
    }
}
