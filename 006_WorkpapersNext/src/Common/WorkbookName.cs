using ex = Microsoft.Office.Interop.Excel;

namespace Workpapers.Next.Common
{
	/// <summary>
	/// A struct that represents the combination of a Path to a file, and the file's Name. 
	/// </summary>
	public struct WorkbookName
    {
		/// <summary>
		/// The path to the file.
		/// </summary>
		public string Path { get; private set; }
		/// <summary>
		/// The file's filename.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Named constructor that creates a Workbook name from it's unrelated components.
		/// </summary>
		public static WorkbookName Create ( string path, string name )
				=> new WorkbookName () { Path = path, Name = name, };

		/// <summary>
		/// Named constructor.  Creates a Workbook name from an Excel-API Workbook instance.
		/// </summary>
		public static WorkbookName Create ( ex.Workbook workbook )
				=> Create ( workbook.FullName, workbook.Name );

		/// <summary>
		/// Standard printing.  Prints the filename only.
		/// </summary>
		public override string ToString () => Name;

		/// <summary>
		/// Standard equality.  Path and Name must be equal
		/// </summary>
		public override bool Equals ( object obj )
				=> obj is WorkbookName p 
						&& Path == p.Path 
						&& Name == p.Name;

		/// <summary>
		/// Convenience equals for constrasting with strong-typed.
		/// </summary>
		public bool Equals ( WorkbookName p ) => base.Equals ( p );

		/// <summary>
		/// operator equality
		/// </summary>
		public static bool operator == ( WorkbookName w1, WorkbookName w2 )
				=> w1.Equals ( w2 );

		/// <summary>
		/// operator inequality
		/// </summary>
		public static bool operator != ( WorkbookName w1, WorkbookName w2 )
				=> !w1.Equals ( w2 );
	}
}
