/*
 * A dictionary from string keys to lists of comment actions; a null source gives an empty
 * dictionary instead of an exception.
 */
using System.Collections.Generic;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class CommentsDictionary : Dictionary<string, List<WarningCommentAction>>
{
	public CommentsDictionary() { }

	public CommentsDictionary(IDictionary<string, List<WarningCommentAction>> source) : base(source ??
		new Dictionary<string, List<WarningCommentAction>>()) { }
}
