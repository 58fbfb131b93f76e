using System.Collections.Generic;

/// <summary>
/// Keeps the picked mutators' ids in the current save slot (SaveManager) between runs.
/// </summary>
public static class MutatorSaveSystem
{
    /// <summary>
    /// Adds the ids to those already saved; call Clear first to keep exactly this list.
    /// </summary>
    public static void Save(List<CMSEntity> mutators)
    {
        GameData data = SaveManager.GetCurrentData();
        foreach (CMSEntity mutator in mutators)
            data.mutatorIds.Add(mutator.id);

        SaveManager.Save();
    }

    public static void Clear()
    {
        SaveManager.GetCurrentData().mutatorIds.Clear();
        SaveManager.Save();
    }

    /// <summary>
    /// Ids the CMS no longer knows are skipped.
    /// </summary>
    public static List<CMSEntity> Load()
    {
        var mutators = new List<CMSEntity>();
        foreach (string id in SaveManager.GetCurrentData().mutatorIds)
        {
            CMSEntity mutator = CMS.CMS.Get<CMSEntity>(id);
            if (mutator != null)
                mutators.Add(mutator);
        }

        return mutators;
    }
}
