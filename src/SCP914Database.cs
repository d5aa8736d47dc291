/*
 * Turns the items and game objects put into the machine into output ingredients for a chosen
 * refinement level. Each input is mapped to an IngredientReference through the item database's
 * ingredient database. Standard recipes must match the mapped ingredients exactly. Cycled recipes
 * are considered only for a single item and must match both the level and that ingredient. With no
 * match of either kind, scrap sized by the input count is returned. If only one kind matches it is
 * used, and if both match a coin flip picks. Each path tries its candidates in shuffled order and
 * falls back to scrap when none yields an output.
 */
using GALRANIA.Items;
using GALRANIA.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SCP914Database : ScriptableObject
{
    /// <summary>
    /// Returned by GetScrapItem according to how many objects were inserted.
    /// </summary>
    [SerializeField]
    private IngredientReference smallScrapItem;
    [SerializeField]
    private IngredientReference mediumScrapItem;
    [SerializeField]
    private IngredientReference largeScrapItem;

    [SerializeField]
    private List<SCP914Recipe> recipes;
    [SerializeField]
    private List<CycledRecipe> cycledRecipes;

    /// <summary>
    /// Resolved through GameServices on every access.
    /// </summary>
    private ItemDatabase itemDatabase
    {
        get { return GameServices.assetCaches.databaseStore.itemDatabase; }
    }

    public void Initialize()
    {
    }

    public IngredientReference[] TryRefineObjects(List<Item> items, List<GameObject> gameObjects, SCP914RefinementLevel refinementLevel, System.Random randomGenerator)
    {
        var ingredients = new List<IngredientReference>();
        // Items with no ingredient mapping are logged and dropped, so the ingredient list can be
        // shorter than the input.
        for (int i = 0; i < items.Count; i++)
        {
            var itemIngredient = itemDatabase.ingredientDatabase.GetReferenceForItem(items[i]);
            if (itemIngredient != null)
            {
                ingredients.Add(itemIngredient);
            }
            else
            {
                Debug.LogError("Error, ingredient reference is null for item: " + items[i]);
            }
        }

        for (int i = 0; i < gameObjects.Count; i++)
        {
            // Game objects are mapped by their object name, not by a component.
            var entityIngredient = itemDatabase.ingredientDatabase.GetReferenceForEntity(gameObjects[i].name);
            if (entityIngredient != null)
            {
                ingredients.Add(entityIngredient);
            }
            else
            {
                Debug.LogError("Error, ingredient reference is null for gameObject name: " + gameObjects[i].name);
            }
        }

        var matchingRecipes = GetMatchingRecipes(ingredients);

        // Counts raw inputs, including unmapped ones, so scrap size reflects everything inserted;
        // e.g. 2 items and 1 object, one unmapped, still gives 3 and medium scrap.
        var inputCount = items.Count + gameObjects.Count;

        List<CycledRecipe> matchingCycles = new List<CycledRecipe>();
        // Cycles apply only to exactly one item with no game objects, and only if that item mapped
        // to an ingredient.
        if (items.Count == 1 && gameObjects.Count == 0 && ingredients.Count == 1)
        {
            var ingredient = ingredients[0];
            matchingCycles = GetMatchingCycles(refinementLevel, ingredient);
        }

        // Scrap only when neither a standard recipe nor a cycled recipe matched.
        if ((matchingRecipes == null ||
            matchingRecipes.Count == 0) && matchingCycles.Count == 0)
        {
            Debug.Log("No matching recipes found.");
            return GetScrapItem(inputCount);
        }
        else
        {
            return GetOutput(refinementLevel, matchingRecipes, matchingCycles, inputCount, ingredients);
        }
    }

    private IngredientReference[] GetOutput(SCP914RefinementLevel refinementLevel, List<SCP914Recipe> matchingRecipes,
        List<CycledRecipe> matchingCycles, int inputCount, List<IngredientReference> ingredients)
    {
        bool hasMatchingRecipes = (matchingRecipes.Count > 0);
        bool hasMatchingCycles = (matchingCycles.Count > 0);

        // Reaching here with no standard recipes means at least one cycle matched, and cycles
        // require a single ingredient, so ingredients[0] exists.
        if(hasMatchingRecipes == false)
        {
            Debug.Log("Has no standard recipes, grabbing a cycle recipe");
            return GetOutputFromCycles(matchingCycles, ingredients[0], inputCount);
        }
        else if(hasMatchingCycles == false)
        {
            Debug.Log("Has no cycled recipes, grabbing a standard recipe");
            return GetOutputFromRecipes(refinementLevel, matchingRecipes, inputCount);
        }
        else
        {
            Debug.Log("Has both, doing it randomly");
            // Range is inclusive of both ends; values below 0.5 choose standard recipes, anything
            // else chooses cycles.
            var result = UnityEngine.Random.Range(0f, 1f);
            if(result < 0.5f)
            {
                return GetOutputFromRecipes(refinementLevel, matchingRecipes, inputCount);
            }
            else
            {
                return GetOutputFromCycles(matchingCycles, ingredients[0], inputCount);
            }
        }
    }

    private IngredientReference[] GetOutputFromRecipes(SCP914RefinementLevel refinementLevel, List<SCP914Recipe> matchingRecipes, int inputCount)
    {
        // Candidates are tried in shuffled order; the first recipe with a non-null output for this
        // level wins, so a recipe with an empty list for the level is skipped rather than ending
        // the search.
        matchingRecipes.Shuffle();

        for (int i = 0; i < matchingRecipes.Count; i++)
        {
            var output = matchingRecipes[i].GetRandomOutput(refinementLevel);
            if (output != null)
            {
                return output;
            }
        }

        // Reached only when every matching recipe has no output for this level.
        return GetScrapItem(inputCount);
    }

    private IngredientReference[] GetOutputFromCycles(List<CycledRecipe> matchingCycles, IngredientReference inputIngredient, int inputCount)
    {
        matchingCycles.Shuffle();

        for (int i = 0; i < matchingCycles.Count; i++)
        {
            // The first cycle giving a non-null item for the input wins, and that item is wrapped
            // in a one-element array.
            var output = matchingCycles[i].GetItem(inputIngredient);
            if(output != null)
            {
                return new IngredientReference[] { output };
            }
        }

        return GetScrapItem(inputCount);
    }

    /// <summary>
    /// Thresholds: 0 or 1 inputs give small scrap, 2 or 3 give medium, 4 or more give large; e.g. 3
    /// inputs return mediumScrapItem.
    /// </summary>
    private IngredientReference[] GetScrapItem(int inputSize)
    {
        IngredientReference[] refs = new IngredientReference[1];
        if (inputSize < 2)
        {
            Debug.Log("Returning small scrap");
            refs[0] = smallScrapItem;
            return refs;
        }
        else if (inputSize < 4)
        {
            Debug.Log("Returning medium scrap");
            refs[0] = mediumScrapItem;
            return refs;
        }
        else
        {
            Debug.Log("Returning large scrap");
            refs[0] = largeScrapItem;
            return refs;
        }
    }

    /// <summary>
    /// Tests every recipe in list order and returns a new list, empty rather than null when nothing
    /// matches.
    /// </summary>
    private List<SCP914Recipe> GetMatchingRecipes(List<IngredientReference> ingredientsToCheck)
    {
        var matchedRecipes = new List<SCP914Recipe>();
        for (int i = 0; i < recipes.Count; i++)
        {
            Debug.Log("Checking recipe " + recipes[i].recipeName);
            if (recipes[i].RecipeMatchesIngredients(ingredientsToCheck))
            {
                Debug.Log("Recipe " + recipes[i].recipeName + " matches.");
                matchedRecipes.Add(recipes[i]);
            }
        }

        return matchedRecipes;
    }

    private List<CycledRecipe> GetMatchingCycles(SCP914RefinementLevel refinementLevel, IngredientReference inputIngredient)
    {
        var matchedRecipes = new List<CycledRecipe>();
        for(int i = 0; i < cycledRecipes.Count; i++)
        {
            // A cycle must be set for the same refinement level and must contain the input
            // ingredient.
            if(cycledRecipes[i].refinementLevel == refinementLevel && cycledRecipes[i].ContainsItem(inputIngredient))
            {
                Debug.Log(cycledRecipes[i].refinementLevel + " equals " + refinementLevel);
                Debug.Log("cycled recipe contains item");
                matchedRecipes.Add(cycledRecipes[i]);
            }
        }

        return matchedRecipes;
    }
}
