/*
 * Two plain holders that keep Openness data and child items in dynamic properties.
 */
namespace TiaPortalOpennessClassLibrary
{
	public class ItemClass
	{
		public dynamic ItemData { get; set; }

		public dynamic SubItem { get; set; }
	}
	public class UserFolder
	{
		public dynamic ItemData { get; set; }

		public dynamic SubItem { get; set; }

		public dynamic SubFolder { get; set; }
	}
}
