/*
 * Keeps a static copy of a mutator list, separate from the caller's list, until Clear sets it to
 * null.
 */
using System.Collections.Generic;

public static class BossMutatorTransfer
{
    public static List<CMSEntity> PlayerMutators { get; private set; }

    public static void SetPlayerMutators(List<CMSEntity> mutators)
    {
        PlayerMutators = new List<CMSEntity>(mutators);
    }

    public static void Clear()
    {
        PlayerMutators = null;
    }
}
