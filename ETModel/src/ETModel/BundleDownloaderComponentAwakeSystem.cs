/*
 * Forwards the component's awake to its own Awake method.
 */
namespace ETModel
{
    [ObjectSystem]
    public class BundleDownloaderComponentAwakeSystem : AwakeSystem<BundleDownloaderComponent>
    {
        public override void Awake(BundleDownloaderComponent self)
        {
            self.Awake();
        }
    }
}
