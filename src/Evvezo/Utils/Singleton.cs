/*
 * Lazy singleton for plain classes. The first read of Instance or instance creates a T with its
 * parameterless constructor, and both properties return that one shared object.
 */
namespace Evvezo.Utils
{
    public abstract class Singleton<T> where T : new()
    {
        private static T singleton;
        protected Singleton()
        {
        }

        public static T Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }
    }
}
