/*
 * Stores a player index on a GameObject and exposes it as playerIndex for IHavePlayerIndex.
 * PlayerIndexValidater reads it on contact.
 */
using UnityEngine;
using static core.Callbacks;

namespace shared.objectWith
{	
	using player;
	
	public class PlayerIndex: MonoBehaviour, IHavePlayerIndex
	{
		[SerializeField]
		private int index;
		
		public int playerIndex
		{
			get 
			{
				return index;
			}
			
			set 
			{
				index = value;
			}
		}
	}
}
