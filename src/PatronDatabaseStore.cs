/*
 * Asset holding the patron and office databases. Initialize is not run automatically; when called,
 * it hands the patron database to the office database.
 */
using GALRANIA.Patreon;
using UnityEngine;

[CreateAssetMenu(menuName="CB/Databases/PatronDatabaseStore")]
public class PatronDatabaseStore : ScriptableObject
{
    public static string loadPath = "Databases/Patron Database Store";

    [SerializeField] private PatronDatabase _patreonDatabase;
    public PatronDatabase patronDatabase => _patreonDatabase;

    [SerializeField] private OfficeDatabase _officeDatabase;
    public OfficeDatabase officeDatabase => _officeDatabase;

    public void Initialize()
    {
        _officeDatabase.Initialize(_patreonDatabase);
    }
}
