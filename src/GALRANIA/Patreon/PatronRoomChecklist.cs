/*
 * Keeps a serialized list of per-patron room records in step with a patron database. Sync adds a
 * record for each active patron pledging 35 or more who lacks one. It also replaces a record whose
 * stored add date falls in an earlier calendar month than now. Sync only adds or replaces, so it
 * removes no record when a patron drops below the threshold. PatronHasOffice answers from this
 * list by matching IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;
using GALRANIA.Inventory;

namespace GALRANIA.Patreon
{
    [Serializable]
    public class PatronRoomChecklist
    {
        [SerializeField]
        private int roomPaymentAmount = 35;

        [SerializeField]
        private List<PatronRoomData> _patrons;

        public void Sync(PatronDatabase database)
        {
            foreach(var patron in database.patrons)
            {
                if(patron.pledgeAmount >= 35 && patron.isActivePatron)
                {
                    // Compares the stored reference's ID with the database ID; if there are
                    // duplicate records, only the first is examined.
                    var matchingRoomData = _patrons.Find(x => x.patron.ID.Equals(patron.id));
                    if(matchingRoomData != null)
                    {
                        DateTime lastUpdated;
                        // A date that fails to parse leaves the record untouched.
                        if(DateTime.TryParse(matchingRoomData.lastAddDate, out lastUpdated))
                        {
                            //Replace room if it was added in an earlier month
                            var now = DateTime.Now;
                            // Months are counted as year × 12 + month, so year boundaries compare
                            // correctly. For example, year 1 month 12 gives 24 and year 2 month 1
                            // gives 25, so a record from the last month of a year is replaced in
                            // the next year's first month.
                            if(lastUpdated.Year * 12 + lastUpdated.Month < now.Year * 12 + now.Month)
                            {
                                // Replacement gives a fresh record, so contentAdded goes back to
                                // false and the add date becomes now.
                                _patrons.Remove(matchingRoomData);
                                var data = new PatronRoomData(patron);
                                _patrons.Add(data);
                            }
                        }
                    }
                    else
                    {
                        //new patron
                        var data = new PatronRoomData(patron);
                        _patrons.Add(data);
                    }
                }
            }
        }

        public bool PatronHasOffice(Patron patron)
        {
            return _patrons.FirstOrDefault(x => x.patron.ID.Equals(patron.id)) != null;
        }
    }

    [Serializable]
    public class PatronRoomData
    {
        [SerializeField]
        private PatronReference _patron;

        [SerializeField]
        private bool _contentAdded;

        [SerializeField]
        private string _lastAddDate;

        public PatronReference patron { get { return _patron; } }
        public bool contentAdded { get { return _contentAdded; } }
        public string lastAddDate { get { return _lastAddDate; } }

        public PatronRoomData(Patron patron)
        {
            _patron = new PatronReference(patron.id, patron.name);
            // The round-trip "o" format keeps the full timestamp, which DateTime.TryParse in Sync
            // can read back.
            _lastAddDate = DateTime.Now.ToString("o");
        }
    }
}
