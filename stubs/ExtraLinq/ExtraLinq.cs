// Stand-in for ExtraLINQ (namespace ExtraLinq): the IsNullOrEmpty extension the game calls.
using System.Collections.Generic;
using System.Linq;

namespace ExtraLinq
{
	public static class ExtraLinqExtensions
	{
		public static bool IsNullOrEmpty<TSource>(this IEnumerable<TSource> source) => source == null || !source.Any();
	}
}
