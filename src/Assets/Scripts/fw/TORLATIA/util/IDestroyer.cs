namespace TORLATIA.Util
{
    public interface IDestroyer
    {
        void Destroy();
    }
}
