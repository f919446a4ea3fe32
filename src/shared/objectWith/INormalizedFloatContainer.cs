/*
 * A non-generic, serializable subclass of IUnifiedContainer for INormalizedFloat values.
 */
using UnityEngine;
using static core.Callbacks;
using System;

namespace shared.objectWith
{
	[Serializable]
	public class INormalizedFloatContainer : IUnifiedContainer <INormalizedFloat>
	{
		
	}
}
