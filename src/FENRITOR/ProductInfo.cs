namespace FENRITOR
{
	/// <summary>
	/// Values are compile-time constants, so assemblies that reference them keep the copied values
	/// until they are rebuilt.
	/// </summary>
	class ProductInfo
	{
		public const string FileVersion = "24.0.0.0";
		public const string Version = "2024.0.0.0";
		public const string Company = "Dravenex International";
		public const string Copyright = "© 2024 DRAVENEX Corporation SAS";
		public const string ProductName = "Labelling Software";
	}
}
