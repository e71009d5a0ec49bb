/*
 * Game holds process-wide singletons that are created on first access: the root Scene, which gets
 * a TimerComponent when created, the EventSystem and the ObjectPool. Close disposes the scene and
 * clears all three fields, so the next access builds new instances. Close needs the Scene to have
 * been read at least once.
 */
namespace ETModel
{
	public static class Game
	{
		private static Scene scene;

		public static Scene Scene
		{
			get
			{
				if (scene != null)
				{
					return scene;
				}

				scene = new Scene();
				scene.AddComponent<TimerComponent>();
				return scene;
			}
		}

		private static EventSystem eventSystem;

		public static EventSystem EventSystem
		{
			get
			{
				return eventSystem ?? (eventSystem = new EventSystem());
			}
		}

		private static ObjectPool objectPool;

		public static ObjectPool ObjectPool
		{
			get
			{
				return objectPool ?? (objectPool = new ObjectPool());
			}
		}

		public static void Close()
		{
            scene.Dispose();
			eventSystem = null;
            scene = null;
			objectPool = null;
		}
	}

    public sealed class Scene : Entity
    {
        public string Name { get; set; }

        public Scene()
        {
        }

        public Scene(long id) : base(id)
        {
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
        }
    }
}
