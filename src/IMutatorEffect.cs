/// <summary>
/// Интерфейс для эффектов, реализуемых в моделях сущностей
/// </summary>
public interface IMutatorEffect
{
    /// <summary>
    /// Инициализация эффекта
    /// </summary>
    void Initialize(MutatorContext context);

    /// <summary>
    /// Обновление эффекта (каждый кадр)
    /// </summary>
    void Update(float deltaTime);

    /// <summary>
    /// Вызывается когда родительская сущность умирает
    /// </summary>
    void OnDeath();

    /// <summary>
    /// Очистка ресурсов при удалении эффекта
    /// </summary>
    void Cleanup();
}

/// <summary>
/// Phases are plain ints: OnPhaseChange gets the new value and CurrentPhase reports the current
/// one.
/// </summary>
public interface IPhaseEffect : IMutatorEffect
{
    int CurrentPhase { get; }

    /// <summary>
    /// Вызывается при переключении фазы
    /// </summary>
    void OnPhaseChange(int newPhase);
}

/// <summary>
/// Gets the frame's deltaTime, so a call may spawn nothing while time builds up.
/// </summary>
public interface ISpawnerEffect : IMutatorEffect
{
    /// <summary>
    /// Попытка заспавнить сущность
    /// </summary>
    void TrySpawn(float deltaTime);
}
