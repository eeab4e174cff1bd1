/*
 * A user control whose data context is a view model holding a fixed two-entry list of sample
 * records, each with a checkbox flag, name, description and decimal value, for the XAML to bind
 * to.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Workpapers.Next.Views.Test
{
  /// <summary>
  /// Interaction logic for Test.xaml
  /// </summary>
  public partial class Test : UserControl
  {
    public Test()
    {
      InitializeComponent();
      // The view model is set after InitializeComponent, so the XAML bindings resolve against it
      // once it is assigned.
      DataContext = new TestViewModel();
    }
  }

  public class TestViewModel
  {
    private List<TestObject> myData;

    public TestViewModel()
    {
      myData = new List<TestObject>()
      {
        new TestObject {Name = "Big Bro Pty Ltd", Description = "one big company", Value = 300},
        new TestObject {Name = "Little Bro Pty Ltd", Description = "one little itty bitty business", Value = 550 },
      };
    }

    public List<TestObject> MyData
    {
      get { return myData; }
    }
  }

  public class TestObject
  {
    public bool Checkbox { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public decimal Value { get; set; }
  }

}
