/*
 * A palette entry carrying the Comment it was initialized with.
 */
using Persistence;

namespace Views
{
	public class CommentPaletteView : PaletteView
	{
		public Comment Comment { get; private set; }
		
		public void InitializeComment(Comment comment)
		{
			Comment = comment;
		}
	}
}
