/*
 * Base for database assets: each subclass supplies its runtime and editor asset paths and its
 * Initialize, which runs on every OnEnable.
 */
using UnityEngine;

public abstract class ModuleDatabase : ScriptableObject
{
    protected string baseLoadPath = "Databases/";
    protected string baseAssetPath = "Assets/Resources/Databases/";
    public abstract string runtimeAssetPath { get; }
    public abstract string editorAssetPath { get; }
    
    private void OnEnable()
    {
        Initialize();
    }

    protected abstract void Initialize();
}
