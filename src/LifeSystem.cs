/// <summary>
/// Anything that bullets and missiles can damage. They find it on the hit object or its parents.
/// </summary>
public interface LifeSystem
{
    void ReduceLife(int life);
}
