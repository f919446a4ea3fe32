/*
 * A non-generic, serializable subclass of IUnifiedContainer for IFloat values.
 */
using System;
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{
	[Serializable]
	public class IFloatContainer : IUnifiedContainer <IFloat>
	{
		
	}
}
