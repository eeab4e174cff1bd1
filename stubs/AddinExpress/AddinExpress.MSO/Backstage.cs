// Stand-in for Add-in Express (AddinExpress.MSO): the backstage (File tab) components. Each keeps
// what the designer code sets on it; the host raises OnShow, a button's OnClick and a radio
// group's OnChange through RaiseShow, RaiseClick and RaiseChange.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

namespace AddinExpress.MSO
{
    public class ADXBackstageView : ADXRibbonComponent
    {
        public ADXBackstageView(IContainer container) : base(container)
        {
        }

        public Collection<Component> Controls { get; } = new Collection<Component>();

        public event ADXBackstage_EventHandler OnShow;

        /// <summary>
        /// The user opens the File tab.
        /// </summary>
        public void RaiseShow(object context = null)
        {
            ADXAddinModule.DispatchCurrent(() => OnShow?.Invoke(this, context));
        }
    }

    public class ADXBackstageTab : ADXRibbonComponent
    {
        public ADXBackstageTab(IContainer container) : base(container)
        {
        }

        public string Title { get; set; }

        public int FirstColumnMaxWidth { get; set; }

        public Collection<Component> FirstColumn { get; } = new Collection<Component>();

        public Collection<Component> SecondColumn { get; } = new Collection<Component>();
    }

    public class ADXBackstageGroup : ADXRibbonComponent
    {
        public ADXBackstageGroup(IContainer container) : base(container)
        {
        }

        public Collection<Component> TopItems { get; } = new Collection<Component>();

        public Collection<Component> BottomItems { get; } = new Collection<Component>();
    }

    public class ADXBackstageLabelControl : ADXRibbonComponent
    {
        public ADXBackstageLabelControl(IContainer container) : base(container)
        {
        }
    }

    public class ADXBackstageImageControl : ADXRibbonComponent
    {
        public ADXBackstageImageControl(IContainer container) : base(container)
        {
        }

        public object Glyph { get; set; }
    }

    public class ADXBackstageGroupButton : ADXRibbonComponent
    {
        public ADXBackstageGroupButton(IContainer container) : base(container)
        {
        }

        public event ADXRibbonOnClick_EventHandler OnClick;

        public void RaiseClick()
        {
            ADXAddinModule.DispatchCurrent(() => OnClick?.Invoke(this, new RibbonControl(Id)));
        }
    }

    /// <summary>
    /// One choice of a backstage radio group.
    /// </summary>
    public class ADXBackstageItem : ADXRibbonComponent
    {
        public ADXBackstageItem(IContainer container) : base(container)
        {
        }
    }

    public class ADXBackstageRadioGroup : ADXRibbonComponent
    {
        public ADXBackstageRadioGroup(IContainer container) : base(container)
        {
        }

        public Collection<ADXBackstageItem> Items { get; } = new Collection<ADXBackstageItem>();

        /// <summary>
        /// The index of the chosen item.
        /// </summary>
        public int SelectedItemIndex { get; set; }

        public ADXBackstageRadioGroup AsBackstageRadioGroup => this;

        public event ADXRibbonOnActionChange_EventHandler OnChange;

        /// <summary>
        /// The user chooses the item at the given index; OnChange gets that item's id.
        /// </summary>
        public void RaiseChange(int selectedItemIndex)
        {
            SelectedItemIndex = selectedItemIndex;
            ADXAddinModule.DispatchCurrent(() => OnChange?.Invoke(this, new RibbonControl(Id), Items[selectedItemIndex].Id));
        }
    }
}
