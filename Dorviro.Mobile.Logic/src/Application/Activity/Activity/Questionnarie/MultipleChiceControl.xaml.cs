/*
 * A Xamarin.Forms view that shows one labelled switch per non-empty option string and reports the
 * user's choice through the two-way bindable Selected property. Rows are built either by the
 * constructor that takes options or when a List<string> is assigned to Options. IsMultipleAnswers
 * decides, at build time, which Toggled handler each switch gets. In single-answer mode Selected
 * holds the text of the one switched-on row and the other switches are turned off. In
 * multiple-answer mode the switched-on texts are kept in _selectedOptions and joined with commas
 * into Selected. Setting Selected to null or empty turns every switch off.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Dorviro.Mobile.Infrastructure.CustomControls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorviro.Mobile.Logic.Application.Activity.Activity.Questionnarie
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleChiceControl : ContentView
    {
        /// <summary>
        /// Two-way by default, so text written by the toggle handlers flows back to the bound
        /// source; the change callback ignores non-string values and passes old and new text to
        /// SelectedChanged.
        /// </summary>
        public static readonly BindableProperty SelectedProperty = BindableProperty.Create("Selected", typeof(string),
            typeof(MultipleChiceControl), default(string),
            propertyChanged: (obj, old, @new) =>
            {
                if (@new != null && !(@new is string))
                    return;
                (obj as MultipleChiceControl)?.SelectedChanged((string)old, (string)@new);
            },
            defaultBindingMode: BindingMode.TwoWay);


        public static readonly BindableProperty OptionsProperty = BindableProperty.Create("Options", typeof(IEnumerable<object>),
            typeof(MultipleChiceControl), default(IEnumerable<object>),
            defaultBindingMode: BindingMode.TwoWay);


        /// <summary>
        /// Read only by BuildOptions when rows are created, so changing it later leaves existing
        /// switches wired to the handler of the earlier mode.
        /// </summary>
        public static readonly BindableProperty IsMultipleAnswersProperty = BindableProperty.Create("IsMultipleAnswers", typeof(bool),
            typeof(MultipleChiceControl), false,
            defaultBindingMode: BindingMode.TwoWay);

        public ICommand SaveDataCommand
        {
            get
            {
                // Each read of SaveDataCommand returns a new Command that passes its parameter to
                // SaveData.
                return new Command((obj) =>
                {
                    SaveData(obj);
                });
            }
        }

        /// <summary>
        /// Holds label texts of switched-on rows in multiple-answer mode; being a set, two rows
        /// with the same text count once in Selected.
        /// </summary>
        private HashSet<string> _selectedOptions = new HashSet<string>();

        /// <summary>
        /// Builds no rows; they appear once a List&lt;string&gt; is assigned to Options.
        /// </summary>
        public MultipleChiceControl()
        {
            InitializeComponent();

        }
        /// <summary>
        /// IsMultipleAnswers is set before the rows are built, so each switch gets the handler of
        /// its mode.
        /// </summary>
        public MultipleChiceControl(IEnumerable<string> options, bool isMultipleAnswers)
        {
            InitializeComponent();
            IsMultipleAnswers = isMultipleAnswers;
            BuildOptions(options);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "Options")
            {
                // Only a List<string> builds rows; any other sequence type bound to Options is
                // ignored. Each build replaces the earlier rows and their choices.
                if (Options is List<string> options)
                {
                    Container.Children.Clear();
                    _selectedOptions.Clear();
                    BuildOptions(options);
                }
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Null or empty strings get no row, so row positions need not match option positions. Each
        /// row is a horizontal StackLayout with the label at index 0 and the switch at index 1,
        /// which the single-answer handler relies on when it indexes rows.
        /// </summary>
        private void BuildOptions(IEnumerable<string> options)
        {
            foreach (var option in options)
            {
                if (!string.IsNullOrEmpty(option))
                {
                    var stk = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal
                    };

                    var label = new CustomLabel()
                    {
                        Text = option,
                        HorizontalOptions = LayoutOptions.StartAndExpand
                    };


                    var sw = new Switch
                    {
                        HorizontalOptions = LayoutOptions.End
                    };


                    if (IsMultipleAnswers)
                    {
                        sw.Toggled += Sw_Toggled;
                    }
                    else
                    {
                        sw.Toggled += Sw_Toggled_Not_Multiple_Answers;
                    }

                    stk.Children.Add(label);
                    stk.Children.Add(sw);

                    Container.Children.Add(stk);
                }
            }
        }

        private void Sw_Toggled_Not_Multiple_Answers(object sender, ToggledEventArgs e)
        {
            // The row's label is found through the switch's parent layout, not through a stored
            // mapping.
            var parent = ((Switch)sender).Parent;
            if (parent.GetType() == typeof(StackLayout))
                foreach (View child in ((StackLayout)parent).Children)
                {
                    if (child.GetType() == typeof(CustomLabel))
                    {
                        var selectedItem = ((Label)child).Text;

                        // Switching the chosen option off clears Selected.
                        if (((Switch)sender).IsToggled)
                        {
                            // A non-empty value makes SelectedChanged do nothing, while the null
                            // set below makes it turn every switch off.
                            Selected = selectedItem;
                        }
                        else if (Selected == selectedItem)
                        {
                            Selected = null;
                        }

                        // Turning another switch off fires this handler again for that row; as
                        // that switch is now off and its text differs from Selected, the nested
                        // call leaves Selected as it is. Example: with A on, turning B on sets
                        // Selected to B, then A is switched off here and its nested call changes
                        // nothing.
                        foreach (View row in Container.Children)
                        {
                            var rowLayout = row as StackLayout;
                            var rowText = ((CustomLabel)rowLayout.Children[0]).Text;
                            if (rowText != Selected)
                            {
                                ((Switch)rowLayout.Children[1]).IsToggled = false;
                            }
                        }
                    }
                }
        }

        private void Sw_Toggled(object sender, ToggledEventArgs e)
        {
            var parent = ((Switch)sender).Parent;
            if (parent.GetType() == typeof(StackLayout))
                foreach (View child in ((StackLayout)parent).Children)
                {
                    if (child.GetType() == typeof(CustomLabel))
                    {
                        var selectedItem = ((Label)child).Text;

                        if (((Switch)sender).IsToggled)
                        {
                            _selectedOptions.Add(selectedItem);
                        }
                        else
                        {
                            _selectedOptions.Remove(selectedItem);
                        }
                    }
                }
            // Selected is rebuilt from the whole set after every toggle; with {Yes, No} on,
            // turning No off gives Yes, and turning off the last one gives an empty string, which
            // SelectedChanged treats as a clear.
            Selected = string.Join(",", _selectedOptions);
        }

        void SelectedChanged(string oldSelected, string newSelected)
        {
            // Only null or empty clears. Each switch turned off fires its Toggled handler, which
            // in multiple-choice mode also empties _selectedOptions. A non-empty value never turns
            // switches on.
            if (string.IsNullOrEmpty(newSelected))
            {
                foreach (View child in Container.Children)
                {
                    if (child is StackLayout)
                    {
                        foreach (View rowChild in ((StackLayout)child).Children)
                        {
                            if (rowChild is Switch)
                            {
                                ((Switch)rowChild).IsToggled = false;
                            }
                        }
                    }
                }
            }

        }

        public string Selected
        {
            get { return (string)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public IEnumerable<object> Options
        {
            get { return (IEnumerable<object>)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        public bool IsMultipleAnswers
        {
            get { return (bool)GetValue(IsMultipleAnswersProperty); }
            set { SetValue(IsMultipleAnswersProperty, value); }
        }

        void SaveData(object obj)
        {

        }
    }
}
