namespace TiaPortalOpennessClassLibrary
{
	/// <summary>
	/// Untyped holder; ItemData and SubItem accept any object.
	/// </summary>
	public class ItemClass
	{
		public object ItemData { get; set; }

		public object SubItem { get; set; }
	}
	public class UserFolder
	{
		public object ItemData { get; set; }

		public object SubItem { get; set; }

		public object SubFolder { get; set; }
	}
}
