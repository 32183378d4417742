/*
 * Mesh modifier that also implements IReplaceable, starting each Initialize with an empty set of
 * replacement criteria.
 */
namespace Mapbox.Unity.MeshGeneration.Modifiers
{
	using Data;
	using System.Collections.Generic;
	/// <summary>
	/// Base class for mesh modifiers.
	/// </summary>
	public class MeshGenerationBase : MeshModifier, IReplaceable
	{
		public HashSet<IReplacementCriteria> Criteria { get; set; }

		public override void Initialize()
		{
			base.Initialize();
			// Reinitializing discards any criteria added earlier.
			Criteria = new HashSet<IReplacementCriteria>();
		}
	}
}
