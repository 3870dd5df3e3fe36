/*
 * Holds a board's current file name or URL outside its serialized tags; setting an equal value
 * returns early without assigning.
 */
namespace WorkTags
{
	internal class WorkTag
	{
		private string fileNameOrUrl;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetFileNameOrUrl(string value)
		{
			if (value == GetFileNameOrUrl())
			{
				return;
			}

			fileNameOrUrl = value;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetFileNameOrUrl()
		{
			return fileNameOrUrl;
		}
	}
}
