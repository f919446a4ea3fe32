/*
 * A serializable IUnifiedContainer closed over IInitializeWithPlayerProfile, with no members of
 * its own.
 */
using System;
using UnityEngine;

namespace shared.initialize
{
    [Serializable]
    public class IInitializeWithPlayerProfileContainer : IUnifiedContainer<IInitializeWithPlayerProfile>
    {
        
    }
}
