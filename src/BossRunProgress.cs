/// <summary>Сессия забега: сколько раз закрыт цикл уровней (Boss_Call) до возврата в ангар.</summary>
public static class BossRunProgress
{
    /// <summary>
    /// Static, so the count survives scene loads until ResetRun sets it back to zero.
    /// </summary>
    public static int CycleIndex { get; private set; }

    public static void AdvanceCycle()
    {
        CycleIndex++;
    }

    public static void ResetRun()
    {
        CycleIndex = 0;
    }
}
