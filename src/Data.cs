/*
 * Base data item with a fixed id; Notify passes that id to Framework.View, so Framework.Init must
 * have run first.
 */
namespace Base
{
    public class Data{

        protected int _id;
        public virtual int Id{
            get{ return _id;}
        }

        public Data(int id)
        {
            _id = id;
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnUnregister()
        {
        }

        public virtual void Notify()
        {
            Framework.View.NotifyMediators(_id);
        }
    }
}
