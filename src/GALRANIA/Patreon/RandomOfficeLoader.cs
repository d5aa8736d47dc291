/*
 * Holds a MEC coroutine handle, the loaded offices and a completion flag only this class sets.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Streaming;
using DG.Tweening;
using MEC;

namespace GALRANIA.Patreon
{
    public class RandomOfficeLoader
    {
        CoroutineHandle loadRoutine;
        List<PatronOffice> loadedOffices;
        public bool loadComplete { get; private set; }
    }
}
