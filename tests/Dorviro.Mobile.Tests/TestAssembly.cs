using Xunit;

// The tests share process-wide state (the Splat locator, Xamarin.Forms' Application and Device, environment
// variables of the device stand-in), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
