/*
 * Defines a recipe as a list of required input ingredients plus, for each refinement level, a
 * weighted list of RecipeOutput choices. RecipeMatchesIngredients compares inputs by ID as a
 * multiset: counts must be equal, and each required input uses up one distinct matching ingredient
 * from a working copy. GetRandomOutput selects the list for the level and draws one entry by
 * weight, returning its ingredient array. It returns null when that list is empty or the level has
 * no case. The outputSameFor flags are only exposed through properties and are not read here.
 */
using GALRANIA.Items;
using GALRANIA.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SCP914Recipe
{
    [SerializeField]
    private string _recipeName;
    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("inputIngredients")]
    private List<IngredientReference> recipeInputs;

    [SerializeField]
    private bool _outputSameForRough;
    [SerializeField]
    private List<RecipeOutput> _roughOutputs;

    [SerializeField]
    private bool _outputSameForCoarse;
    [SerializeField]
    private List<RecipeOutput> _coarseOutput;

    [SerializeField]
    private bool _outputSameForOneToOne;
    [SerializeField]
    private List<RecipeOutput> _oneToOneOutput;

    [SerializeField]
    private bool _outputSameForFine;
    [SerializeField]
    private List<RecipeOutput> _fineOutput;

    [SerializeField]
    private bool _outputSameForVeryFine;
    [SerializeField]
    private List<RecipeOutput> _veryFineOutput;

    [SerializeField]
    private bool _addBehaviorsToOutput;

    public string recipeName
    {
        get { return _recipeName; }
    }

    public bool outputSameForRough
    {
        get { return _outputSameForRough; }
    }

    public bool outputSameForCoarse
    {
        get { return _outputSameForCoarse; }
    }

    public bool outputSameForOneToOne
    {
        get { return _outputSameForOneToOne; }
    }

    public bool outputSameForFine
    {
        get { return _outputSameForFine; }
    }

    public bool outputSameForVeryFine
    {
        get { return _outputSameForVeryFine; }
    }

    /// <summary>
    /// Reports whether the level's output list is non-empty; an unhandled level logs an error and
    /// returns false.
    /// </summary>
    public bool HasOutputForRefinementLevel(SCP914RefinementLevel refinementLevel)
    {
        switch (refinementLevel)
        {
            case SCP914RefinementLevel.Rough:
                return _roughOutputs.Count > 0;
            case SCP914RefinementLevel.Coarse:
                return _coarseOutput.Count > 0;
            case SCP914RefinementLevel.OneToOne:
                return _oneToOneOutput.Count > 0;
            case SCP914RefinementLevel.Fine:
                return _fineOutput.Count > 0;
            case SCP914RefinementLevel.VeryFine:
                return _veryFineOutput.Count > 0;
            default:
                Debug.LogError("Error, no handler for refinement level: " + refinementLevel);
                return false;
        }
    }

    public IngredientReference[] GetRandomOutput(SCP914RefinementLevel refinementLevel)
    {
        switch (refinementLevel)
        {
            case SCP914RefinementLevel.Rough:
                return GetRandomOutputFromList(_roughOutputs);
            case SCP914RefinementLevel.Coarse:
                return GetRandomOutputFromList(_coarseOutput);
            case SCP914RefinementLevel.OneToOne:
                return GetRandomOutputFromList(_oneToOneOutput);
            case SCP914RefinementLevel.Fine:
                return GetRandomOutputFromList(_fineOutput);
            case SCP914RefinementLevel.VeryFine:
                return GetRandomOutputFromList(_veryFineOutput);
            default:
                Debug.LogError("Error, no handler for refinement level: " + refinementLevel);
                return null;
        }
    }

    public bool RecipeMatchesIngredients(List<IngredientReference> ingredientsToCheck)
    {
        // A recipe with no inputs is rejected outright; otherwise it would match an empty
        // ingredient list.
        if (recipeInputs.Count == 0)
        {
            Debug.Log("This recipe has no inputs so it cannot be used");
            return false;
        }

        // Equal counts here, together with one-to-one use below, make the match exact: same IDs
        // with the same multiplicities, in any order.
        if (recipeInputs.Count != ingredientsToCheck.Count)
        {
            Debug.Log("The number of ingredients in the recipe is not the same as the ingredients to match with; recipe does not match");
            return false;
        }

        int matchingCount = 0;
        // Working copy so removals below never change the caller's list.
        var ingredientCheckList = new List<IngredientReference>();
        ingredientCheckList.AddRange(ingredientsToCheck);
        for (int i = 0; i < recipeInputs.Count; i++)
        {
            IngredientReference checkReference;
            if (HasIngredient(recipeInputs[i], ingredientCheckList, out checkReference))
            {
                matchingCount++;
                // Removing the found entry stops one ingredient from filling two slots; e.g.
                // recipe A,A against ingredients A,B matches the first A only, giving 1 of 2 and
                // false.
                ingredientCheckList.Remove(checkReference);
            }
        }

        // Since counts are equal, matching every required input also means every supplied
        // ingredient was used.
        return matchingCount == recipeInputs.Count;
    }

    /// <summary>
    /// Linear scan comparing ID strings; returns the first match, and sets foundReference to null
    /// on a miss.
    /// </summary>
    private bool HasIngredient(IngredientReference requiredIngredient, List<IngredientReference> ingredientsToCheck, out IngredientReference foundReference)
    {
        for (int i = 0; i < ingredientsToCheck.Count; i++)
        {
            if (ingredientsToCheck[i].ID.Equals(requiredIngredient.ID))
            {
                foundReference = ingredientsToCheck[i];
                return true;
            }
        }

        foundReference = null;
        return false;
    }

    private IngredientReference[] GetRandomOutputFromList(List<RecipeOutput> outputs)
    {
        // An empty list yields null, which GetOutputFromRecipes treats as a cue to try the next
        // recipe.
        if (outputs.Count == 0) { return null; }

        var weightedCollection = new WeightedRandomCollection<RecipeOutput>();
        for (int i = 0; i < outputs.Count; i++)
        {
            // Each output's chance is proportional to its weight field.
            weightedCollection.AddEntry(outputs[i], outputs[i].weight);
        }

        var random = weightedCollection.GetRandom();
        if (random == null)
        {
            Debug.LogError("Error; cannot get output from list");
            return null;
        }

        return random.outputIngredients;
    }
}
