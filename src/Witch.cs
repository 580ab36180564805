/// <summary>
/// A witch stands on its cell; an angry one takes two hits more.
/// </summary>
public class Witch : Creature
{
    public bool IsAngry;

    protected override void Start()
    {
        if (IsAngry)
        {
            health += 2;
        }
        base.Start();
    }
}
