public class Crab : Creature
{
}
