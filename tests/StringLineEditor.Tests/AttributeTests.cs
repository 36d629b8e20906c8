/*
 * Exercises the StringLineEditor InfraModel edit commands through PluginSession, which supplies
 * the session, entity helpers and OnDialog for scripting the next modal form. Each test queues a
 * dialog handler, then runs a command whose input lines pick an entity by a point on it. It then
 * reads the entity's data back through Info as a flat list: type tag, infra code, then name/value
 * pairs. Fence-to-cable retyping, a single switch part, and a switch spread over several picked
 * elements are covered.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StringLineEditor;
using Xunit;

public class AttributeTests : PluginSession
{
    [Fact]
    public void EditInfraModelFenceWritesTheDialogsValuesAndAChangeOfTypeStartsFromEmptyData()
    {
        var fence = Polyline(new Point2d(0, 0), new Point2d(10, 0));
        Add(fence);
        // The handler is registered before Run because the form is shown while the command
        // executes.
        OnDialog<PropertiesForm>(form =>
        {
            Assert.Equal("Aita", form.Text);
            form.InfraCode = "311100";
            // The five values land in order as label, fenceType, fenceHeight, postMaterial and
            // postShape; name is not filled by them and is written empty.
            form.Values = new[] { "A1", "verkko", "1.2", "puu", "pyöreä" }.ToList();
            Press(form, DialogResult.OK);
        });

        // The point 5,0 is the fence's midpoint, which picks it.
        Assert.Contains("Kohteesta tehtiin InfraModel-aita", session.Run("MILEREXEditInfraModelFence", "5,0"));
        Assert.Equal(new[] { "IM_fence", "311100", "name", "", "label", "A1", "fenceType", "verkko", "fenceHeight", "1.2",
            "postMaterial", "puu", "postShape", "pyöreä" }, Info(All<Polyline>().Single()));

        // Another type asks first; E keeps the fence data.
        Assert.Contains("Kohdetta ei muutettu.", session.Run("MILEREXEditInfraModelCable", "5,0", "E"));
        Assert.Equal("IM_fence", Info(All<Polyline>().Single())[0]);

        OnDialog<PropertiesForm>(form =>
        {
            // After the retype is accepted, the dialog opens with every value empty instead of the
            // fence values.
            Assert.All(form.Values, Assert.Empty);
            form.Values = new[] { "K1" }.ToList();
            Press(form, DialogResult.OK);
        });
        Assert.Contains("Kohteesta tehtiin InfraModel-kaapeli", session.Run("MILEREXEditInfraModelCable", "5,0", "K"));
        var info = Info(All<Polyline>().Single());
        Assert.Equal("IM_cable", info[0]);
        // The old fence keys are gone, so the retype replaces the data rather than merging it.
        Assert.DoesNotContain("fenceType", info);
    }

    [Fact]
    public void EditInfraModelSwitchPartWritesTypeHandAndJoint()
    {
        Add(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
        // Cancelling the dialog leaves the line with no data at all.
        OnDialog<SwitchPropertiesForm>(form => Press(form, DialogResult.Cancel));
        Assert.Contains("Kohdetta ei muutettu.", session.Run("MILEREXEditInfraModelSwitchPart", "5,0"));
        Assert.Empty(Info(All<Line>().Single()));

        OnDialog<SwitchPropertiesForm>(form =>
        {
            form.SwitchName = "V1";
            form.SwitchJoint = "2";
            ((ComboBox)AllControls(form).Single(c => c.Name == "comboBoxType")).SelectedIndex = 1;
            ((ComboBox)AllControls(form).Single(c => c.Name == "comboBoxHand")).SelectedIndex = 1;
            Press(form, DialogResult.OK);
        });

        Assert.Contains("Kohteesta tehtiin InfraModel-vaihde", session.Run("MILEREXEditInfraModelSwitchPart", "5,0"));
        // With index 1 in both lists, the type is YV60-300-1:9 and the hand right; a switch part
        // has an empty infra code slot.
        Assert.Equal(new[] { "IM_switch", "", "name", "V1", "switchType", "YV60-300-1:9", "switchHand", "right", "switchJoint", "2" },
            Info(All<Line>().Single()));
    }

    [Fact]
    public void EditInfraModelSwitchGivesEachPickedElementTheSwitchWithItsJointNumber()
    {
        Add(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)), new Line(new Point3d(10, 0, 0), new Point3d(20, 5, 0)));
        // One picked element with joint 1 followed by an empty line ends input too early, so the
        // command stops with a message before any dialog.
        Assert.Contains("Ei osoitettu tarpeeksi vaihteen liitoselementtejä.", session.Run("MILEREXEditInfraModelSwitch", "5,0", "1", ""));

        OnDialog<SwitchPropertiesForm>(form =>
        {
            // The joint box is hidden here because each element's joint number is typed at the
            // command line instead.
            Assert.False(AllControls(form).Single(c => c.Name == "textBoxJoint").Visible);
            form.SwitchName = "V2";
            ((ComboBox)AllControls(form).Single(c => c.Name == "comboBoxType")).SelectedIndex = 0;
            ((ComboBox)AllControls(form).Single(c => c.Name == "comboBoxHand")).SelectedIndex = 0;
            Press(form, DialogResult.OK);
        });

        // Input alternates pick point and joint number: 5,0 gets joint 1, 15,2.5 gets joint 3, and
        // the empty line ends picking.
        var output = session.Run("MILEREXEditInfraModelSwitch", "5,0", "1", "15,2.5", "3", "");

        Assert.Contains("Päivitettiin vaihteen 2 liitoselementtiä.", output);
        var lines = All<Line>();
        Assert.Equal(new[] { "IM_switch", "", "name", "V2", "switchType", "YV54-200N-1:9", "switchHand", "left", "switchJoint", "1" }, Info(lines[0]));
        // The second line gets the same switch data, differing only in its last item, joint 3.
        Assert.Equal("3", Info(lines[1]).Last());
    }
}
