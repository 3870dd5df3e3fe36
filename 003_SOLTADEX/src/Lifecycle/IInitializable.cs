/*
 * A disposable component whose Initialize call takes a single integer.
 */
using System;

namespace Lifecycle
{
	internal interface IInitializable : IDisposable
	{
		void Initialize(int p0);
	}
}
