/*
 * Builds one child view per item of a bound sequence and keeps the children in step with it.
 * Setting ItemsSource moves the change subscription from the old collection to the new one and
 * repopulates; setting ItemTemplate repopulates as well. Every rebuild clears all children and
 * creates fresh views from the template, so a one-item change to a 50-item list recreates all 50
 * views.
 */
using System.Collections;
using System.Collections.Specialized;
using Dorviro.Mobile.Infrastructure.Exceptions;
using Xamarin.Forms;

namespace Dorviro.Mobile.Infrastructure.CustomControls
{
    /// <summary>
    /// Stack of one view per item of ItemsSource, each made from ItemTemplate with the item as its
    /// binding context; rebuilt whenever the items or the template change.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        /// <summary>
        /// The callback receives both the old and the new sequence, which ItemsSourceChanged needs
        /// to move its CollectionChanged subscription.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).ItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView),
                propertyChanged: (bindable, oldValue, newValue) => ((RepeaterView)bindable).Populate());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        void ItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Detaching from the old collection stops its later changes from rebuilding this view,
            // and stops that collection from holding this view through the handler.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= ItemsChanged;
            }

            // Only collections that raise CollectionChanged are followed; a plain list is read
            // once per Populate.
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += ItemsChanged;
            }

            Populate();
        }

        /// <summary>
        /// Every kind of change, whether add, remove, move, replace or reset, leads to a full
        /// rebuild.
        /// </summary>
        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        void Populate()
        {
            // Children are cleared first, so a null ItemsSource or ItemTemplate leaves the stack
            // empty rather than showing stale views.
            Children.Clear();

            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                var content = ItemTemplate.CreateContent();
                // A template may yield a View directly or a ViewCell, whose View is used; any
                // other content throws with the content's type.
                var view = content as View ?? (content as ViewCell)?.View;

                if (view == null)
                {
                    throw new InvalidVisualObjectException(content.GetType());
                }

                // Each view binds to its own item, and the sequence's order becomes the stacking
                // order.
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }

    /// <summary>
    /// The same repeater, named with the type of its items.
    /// </summary>
    public class RepeaterView<T> : RepeaterView
    {
    }
}
