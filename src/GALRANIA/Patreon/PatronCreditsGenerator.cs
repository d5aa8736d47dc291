/*
 * Declares PatronCreditsGenerator, whose Generate method takes a PatronDatabase and has an empty
 * body.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

using Object = UnityEngine.Object;


namespace GALRANIA.Patreon {
	public class PatronCreditsGenerator {
		
		public void Generate(PatronDatabase database) {
			
		}
		
	}
}
