public class SeaHorse : Creature
{
}
