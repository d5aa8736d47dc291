/// <summary>
/// Carries a health update: the new health, the maximum, and the change that produced it.
/// </summary>
public struct HealthChangeEvent
{
    public float health;
    public float maxHealth;
    public float changeInHealth;
    public HealthChangeEvent(float health, float maxHealth, float changeInHealth)
    {
        this.health = health;
        this.maxHealth = maxHealth;
        this.changeInHealth = changeInHealth;
    }
}
