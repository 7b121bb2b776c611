/*
 * Checks the typed parameter handles a camera exposes through its ParameterCollection, indexed by
 * BooleanName, IntegerName, FloatName, EnumName, StringName, CommandName or ParametrizeNameSet,
 * and the user-set save and restore cycle. Setters report success as a bool instead of throwing.
 * Unknown names, names used as the wrong kind, disposed handles and handles on a closed camera all
 * come back as false, empty or zero. Each test puts Width, PixelFormat, ReverseX and DeviceUserID
 * back to the values other tests expect.
 */
using ThridLibray;
using Xunit;

// Camera parameters and user sets.
public class ParameterTests
{
    [Fact]
    public void ReadsAndWritesEachKindOfParameter()
    {
        using (IDevice device = DeviceTests.OpenDevice(1))
        {
            IParameterCollection p = device.ParameterCollection;
            using (IBooleanParameter reverse = p[new BooleanName("ReverseX")])
            {
                Assert.True(reverse.SetValue(true));
                Assert.True(reverse.GetValue());
                // Resets ReverseX so the camera is left as it was found.
                Assert.True(reverse.SetValue(false));
            }
            using (IIntegraParameter width = p[new IntegerName("Width")])
            {
                Assert.True(width.GetMinimum() < width.GetMaximum());
                Assert.True(width.SetValue(width.GetMinimum()));
                Assert.Equal(width.GetMinimum(), p[new IntegerName("Width")].GetValue());
                // Values above the maximum are rejected; Width is then restored to 320, which
                // other tests expect.
                Assert.False(width.SetValue(width.GetMaximum() + 1));
                Assert.True(width.SetValue(320));
            }
            using (IFloatParameter exposure = p[new FloatName("ExposureTime")])
            {
                Assert.True(exposure.GetMinimum() < exposure.GetMaximum());
                Assert.True(exposure.SetValue(1234.5));
                // The float value must read back exactly.
                Assert.Equal(1234.5, exposure.GetValue());
                Assert.False(exposure.SetValue(exposure.GetMinimum() - 1));
            }
            using (IEnumParameter format = p[new EnumName("PixelFormat")])
            {
                Assert.Equal(new[] { "BayerRG8", "RGB8" }, format.GetAllValues());
                Assert.Equal("RGB8", format.GetAllValuesEx()[1].Item);
                Assert.True(format.CanSetValue("RGB8"));
                Assert.False(format.CanSetValue("Mono16"));
                Assert.False(format.SetValue("Mono16"));
                // The rejected Mono16 write must leave the format at BayerRG8.
                Assert.Equal("BayerRG8", format.GetValue());
            }
            using (IStringParameter userId = p[new StringName("DeviceUserID")])
            {
                Assert.True(userId.SetValue("left"));
                Assert.Equal("left", userId.GetValue());
                Assert.True(userId.SetValue(""));
            }
            using (ICommandParameter trigger = p[ParametrizeNameSet.TriggerSoftware])
            {
                Assert.True(trigger.Execute());
                // Once Execute has returned, the command must no longer be running.
                Assert.False(trigger.IsExecuteing());
            }
        }
    }

    [Fact]
    public void UnknownFeatureWrongKindAndClosedCameraFail()
    {
        IParameterCollection p;
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            p = device.ParameterCollection;
            Assert.False(p[new IntegerName("NoSuchFeature")].SetValue(1));
            Assert.Equal(string.Empty, p[new StringName("NoSuchFeature")].GetValue());
            Assert.False(p[new CommandName("NoSuchFeature")].Execute());
            // ExposureTime is a float, so using it through an integer handle must fail, just as
            // Width must give an empty list through an enum handle.
            Assert.False(p[new IntegerName("ExposureTime")].SetValue(100));
            Assert.Empty(p[new EnumName("Width")].GetAllValues());
            IEnumParameter mode = p[ParametrizeNameSet.AcquisitionMode];
            mode.Dispose();
            // A second Dispose must be harmless, and the disposed handle then refuses writes.
            mode.Dispose();
            Assert.False(mode.SetValue("MultiFrame"));
        }
        // After the camera closes, handles from the same collection read 0 and refuse writes.
        Assert.Equal(0, p[new IntegerName("Width")].GetValue());
        Assert.False(p[new BooleanName("ReverseX")].SetValue(true));
    }

    [Fact]
    public void SavesAndRestoresUserSets()
    {
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            IUserSet sets = device.UserSet;
            IIntegraParameter width = device.ParameterCollection[new IntegerName("Width")];
            Assert.True(sets.IsAvailable());
            // The default and invalid sets cannot be saved over.
            Assert.False(sets.Save(UserSetType.userSetDefault));
            Assert.False(sets.Save(UserSetType.userSetInvalid));
            width.SetValue(64);
            // Saving makes userSet2 the current set, so the next Restore brings back the 64 saved
            // here.
            Assert.True(sets.Save(UserSetType.userSet2));
            Assert.Equal(UserSetType.userSet2, sets.Current);
            width.SetValue(100);
            Assert.True(sets.Restore());
            Assert.Equal(64, width.GetValue());
            sets.Current = UserSetType.userSetDefault;
            Assert.True(sets.Restore());
            // Restoring the default set brings Width back to 320.
            Assert.Equal(320, width.GetValue());
        }
    }
}
