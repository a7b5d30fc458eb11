/*
 * Checks how the safety configuration reader turns an XML file on the controller's internal disk
 * into drive modules, sync checks, cyclic brake checks and stop functions. Read writes the given
 * XML into a fresh settings copy with the given option string, then builds the configuration from
 * the translated internal path, so each test gets its own controller and file. The tests cover the
 * full sample, the controller type chosen from the options, fallbacks for unparsable values,
 * unsupported or missing versions, and an empty name or missing file.
 */
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety.Tests
{
    using System;
    using System.IO;
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using Xunit;

    /// <summary>Reading the controller's safety configuration file.</summary>
    public class SafetyConfigurationTests
    {
        /// <summary>
        /// Module 1 has every part, including a brake check with a joint whose id is 0. Module 2
        /// has a sync check without signal attributes and no brake check. The two stop functions
        /// differ in their protected flag and in whether they have a status function.
        /// </summary>
        private const string TwoModules = @"<?xml version='1.0'?>
<SafetyCfg version='1.0'>
  <DriveModuleConfiguration driveModuleId='1' maxSpeedManualMode='0.25'>
    <Robot name='ROB_1' />
    <SyncCheck syncSignal='SyncSig' syncStatus='SyncStat'>
      <SyncPosition jointId='1' positionValue='0.5' />
      <SyncPosition jointId='2' positionValue='-1.25' />
      <SyncPosition jointId='3' positionValue='3' />
    </SyncCheck>
    <CyclicBrakeCheck testInterval='48' preWarningTime='4' warningOnly='true' minExpectedControlError='0.02' standstillToleranceCBC='0.5'>
      <Joint id='1' enabled='true' />
      <Joint id='0' enabled='true' />
      <Joint id='2' enabled='false' />
    </CyclicBrakeCheck>
  </DriveModuleConfiguration>
  <DriveModuleConfiguration driveModuleId='2' maxSpeedManualMode='0.1'>
    <Robot name='ROB_2' />
    <SyncCheck>
      <SyncPosition jointId='1' positionValue='1' />
    </SyncCheck>
  </DriveModuleConfiguration>
  <StopFunction name='AutoStop' stopType='Category1' mode='Automatic' id='7' protected='true'>
    <PhysicalInput signalName='SafetyGate' />
    <StatusFunction signalName='AutoStopActive' />
  </StopFunction>
  <StopFunction name='GeneralStop' stopType='Category0' mode='All' id='8'>
    <PhysicalInput signalName='EmergencyStop' />
  </StopFunction>
</SafetyCfg>";

        [Fact]
        public void ReadsDriveModulesAndStopFunctions()
        {
            SafetyConfiguration configuration = Read(TwoModules, "SAFEMOVEPRO");

            Assert.Equal("1.0", configuration.ConfigVersion);
            Assert.Equal(new[] { 1, 2 }, configuration.DriveModules.Select(d => d.Id));
            DriveModule first = configuration.DriveModules[0];
            Assert.Equal(0.25, first.MaxSpeedManualMode);
            Assert.Equal("ROB_1", first.Robot.Name);
            Assert.Equal("SyncSig", first.SyncCheck.SyncSignalName);
            // With a sync signal given, soft sync is expected to be off; module 2, which has no
            // signal attributes, expects it on.
            Assert.False(first.SyncCheck.IsSoftSyncEnabled);
            Assert.Equal(new[] { 1, 2, 3 }, first.SyncCheck.SyncPositions.Select(p => p.JointId));
            Assert.Equal(new[] { 0.5, -1.25, 3 }, first.SyncCheck.SyncPositions.Select(p => p.Position));
            Assert.Equal(48, first.CyclicBrakeCheck.TestInterval);
            Assert.Equal(4, first.CyclicBrakeCheck.PreWarningTime);
            Assert.True(first.CyclicBrakeCheck.WarningOnly);
            Assert.Equal(0.02, first.CyclicBrakeCheck.MinExpectedControlError);
            Assert.Equal(0.5, first.CyclicBrakeCheck.StandstillTolerance);
            // Three joints are in the file but only two are read: the joint with id 0 is expected
            // to be left out.
            Assert.Equal(new[] { "1:True", "2:False" }, first.CyclicBrakeCheck.Joints.Select(j => j.Id + ":" + j.Enabled));

            DriveModule second = configuration.DriveModules[1];
            Assert.Equal("ROB_2", second.Robot.Name);
            Assert.True(second.SyncCheck.IsSoftSyncEnabled);
            // A module without a CyclicBrakeCheck element gets null rather than an empty check.
            Assert.Null(second.CyclicBrakeCheck);

            Assert.Equal(2, configuration.StopFunctions.Count);
            StopFunction stop = configuration.StopFunctions[0];
            Assert.Equal(new object[] { "AutoStop", "Category1", "Automatic", 7, true }, new object[] { stop.Name, stop.Type, stop.Mode, stop.Id, stop.Protected });
            Assert.Equal("SafetyGate", stop.PhysicalInput.SignalName);
            Assert.Equal("AutoStopActive", stop.StatusFunction.SignalName);
            Assert.False(configuration.StopFunctions[1].Protected);
            Assert.Equal("EmergencyStop", configuration.StopFunctions[1].PhysicalInput.SignalName);
            // A stop function without a StatusFunction element gets null.
            Assert.Null(configuration.StopFunctions[1].StatusFunction);
        }

        [Theory]
        [InlineData("SAFEMOVEBASIC SAFEMOVEPRO", SafetyCtrlType.Pro)]
        [InlineData("SAFEMOVEBASIC", SafetyCtrlType.Basic)]
        [InlineData("PROFISAFEFD", SafetyCtrlType.None)]
        public void TypeComesFromTheOptions(string options, SafetyCtrlType type)
        {
            // Both options give Pro, SAFEMOVEBASIC alone gives Basic, and neither gives None.
            Assert.Equal(type, Read(TwoModules, options).Type);
        }

        [Fact]
        public void BadNumbersAndBooleansFallBackToTheirDefaults()
        {
            // Four attributes are replaced with text that cannot be parsed as a number or boolean.
            string file = TwoModules.Replace("driveModuleId='1'", "driveModuleId='one'")
                .Replace("maxSpeedManualMode='0.25'", "maxSpeedManualMode='fast'")
                .Replace("warningOnly='true'", "warningOnly='yes'")
                .Replace("protected='true'", "protected='1'");

            SafetyConfiguration configuration = Read(file, "SAFEMOVEPRO");

            // The unparsable id and speed fall back to 0. Neither 'yes' nor '1' is read as true,
            // so both booleans come out false.
            Assert.Equal(0, configuration.DriveModules[0].Id);
            Assert.Equal(0d, configuration.DriveModules[0].MaxSpeedManualMode);
            Assert.False(configuration.DriveModules[0].CyclicBrakeCheck.WarningOnly);
            Assert.False(configuration.StopFunctions[0].Protected);
            // The second module is still read, so a bad value does not stop reading the rest of
            // the file.
            Assert.Equal("ROB_2", configuration.DriveModules[1].Robot.Name);
        }

        [Theory]
        [InlineData("<SafetyCfg><DriveModuleConfiguration driveModuleId='1' /></SafetyCfg>", "File not valid")]
        [InlineData("<SafetyCfg version='2.0' />", "version 2.0 is not supported")]
        public void AFileWithoutASupportedVersionThrows(string file, string message)
        {
            // ThrowsAny accepts any exception type and checks only the message text.
            Exception error = Assert.ThrowsAny<Exception>(() => Read(file, "SAFEMOVEPRO"));
            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void AnEmptyNameOrAMissingFileThrows()
        {
            Controller controller = new Controller(Pendant.Settings());

            // An empty file name is expected to throw ArgumentNullException, not an
            // argument-format error.
            Assert.Throws<ArgumentNullException>(() => new SafetyConfiguration(controller, string.Empty));
            Assert.Throws<FileNotFoundException>(() => new SafetyConfiguration(controller, controller.TranslatePath("%INTERNAL%/options/sc/none.xml")));
        }

        private static SafetyConfiguration Read(string file, string options)
        {
            // The option string goes on the settings root, and the XML replaces sc_cfg.xml in the
            // copied disk.
            Controller controller = new Controller(Pendant.Settings(s => s.SetAttributeValue("options", options), file));
            return new SafetyConfiguration(controller, controller.TranslatePath("%INTERNAL%/options/sc/sc_cfg.xml"));
        }
    }
}
