/*
 * Checks that spatial and mechanism interactions fire only once their condition holds, and reads
 * each firing as a text in Logged. The first test starts with every condition false and checks
 * that nothing was logged. It then turns the needle and the camera and removes the wall. The
 * second test clicks a door open and drags a dial a quarter turn.
 */
using Belviro.Core;
using UnityEngine;
using Xunit;

namespace CrimeLab.Tests
{
	public class ConditionInteractionTests : GameTest
	{
		/// <summary>
		/// The reaction sits on the interaction's own object and is triggered by it, so its text in
		/// Logged is how the tests tell that the interaction fired.
		/// </summary>
		private static void Print(Interaction interaction, string text)
		{
			interaction.gameObject.AddComponent<PrintToConsoleReaction>().SetField("m_trigger", interaction).SetField("m_text", text);
		}

		[Fact]
		public void AlignmentViewAlignmentAndLineOfSightFireWhenTheirConditionIsMet()
		{
			Camera camera = null;
			Transform needle = null, mark = null, picture = null, wall = null;
			var eye = new RuntimeIdentity();
			var clue = new RuntimeIdentity();
			Load("Spatial", () =>
			{
				camera = AddCamera();
				needle = new GameObject("Needle").transform;
				mark = new GameObject("Mark").transform;
				// The mark starts 90 degrees from the needle's identity rotation. Turning the
				// needle to 89 later leaves a 1-degree gap, which the 0.05 threshold must admit
				// while the 90-degree gap must not.
				mark.rotation = Quaternion.Euler(0f, 90f, 0f);
				Print(Add<ObjectAlignInteraction>("Aligned").SetField("m_object1", needle).SetField("m_object2", mark)
					.SetField("m_alignmentType", ObjectAlignInteraction.alignType.SameDirection).SetField("m_angleThreshold", 0.05f), "aligned");
				picture = new GameObject("Picture").transform;
				Print(Add<ViewAlignInteraction>("Viewed").SetField("m_view", camera).SetField("m_object", picture)
					.SetField("m_alignmentType", ViewAlignInteraction.alignType.OppositeDirection).SetField("m_angleThreshold", 0.05f), "facing");
				camera.gameObject.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", eye);
				var seen = AddTarget("Clue", 0f, 5f);
				seen.AddComponent<ClaimRuntimeIdentity>().SetField("m_runtimeResolved", clue);
				// The wall sits halfway to the clue and is stretched 20 times along z, so it
				// blocks the line of sight until it is destroyed.
				wall = AddTarget("Wall", 0f, 2.5f).transform;
				wall.localScale = new Vector3(1f, 1f, 20f);
				Print(Add<LineOfSightInteraction>("Seen").SetField("m_canThis", eye).SetField("m_seeThis", clue), "seen");
			});

			PlayerLoop.Run(0.5f);
			Assert.Empty(Logged);

			needle.rotation = Quaternion.Euler(0f, 89f, 0f);
			camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			// Object.Destroy takes effect at the end of the frame, so only the run that follows
			// sees a clear line.
			Object.Destroy(wall.gameObject);
			PlayerLoop.Run(0.5f);

			Assert.Contains("aligned", Logged);
			Assert.Contains("facing", Logged);
			Assert.Contains("seen", Logged);
		}

		[Fact]
		public void ADoorThatFinishesOpeningAndADialTurnedToItsEndFire()
		{
			GameObject door = null, dial = null;
			Load("Mechanisms", () =>
			{
				AddCamera();
				door = AddTarget("Door", -3f, 0f);
				door.AddComponent<Door>();
				// Mode is a non-public nested enum, so it is found by reflection and each value is
				// built from its number with Enum.ToObject.
				var mode = typeof(DoorInteraction).GetNestedType("Mode", System.Reflection.BindingFlags.NonPublic);
				foreach (var (value, text) in new[] { (0, "door opening"), (1, "door open"), (3, "door closed") })
				{
					Print(door.AddComponent<DoorInteraction>().SetField("m_door", door.GetComponent<Door>())
						.SetField("m_mode", System.Enum.ToObject(mode, value)), text);
				}
				dial = AddTarget("Dial", 3f, 0f);
				dial.transform.localScale = new Vector3(4f, 4f, 1f);
				Print(dial.AddComponent<DialInteraction>().SetField("m_thresholdDegrees", 10f), "dial at end");
				dial.GetComponent<Dial>().SetField("m_range", 90f);
			});

			Click(door);
			PlayerLoop.Run(0.5f);
			Assert.Contains("door opening", Logged);
			Assert.DoesNotContain("door open", Logged);
			// Half a second after the click is too short for the open event, and the further
			// second is enough. The closed event must not fire, because the door is never closed
			// again.
			PlayerLoop.Run(1f);
			Assert.Contains("door open", Logged);
			Assert.DoesNotContain("door closed", Logged);

			var centre = ScreenPointOf(dial);
			// Starting straight above the centre, (70, 70) is 45 degrees round and short of the
			// end. (100, 0) is a quarter turn, the end of the 90-degree range within the 10-degree
			// threshold, and the dial fires one step after release.
			Mouse(centre + new Vector2(0f, 100f), true);
			Mouse(centre + new Vector2(70f, 70f), true);
			Assert.DoesNotContain("dial at end", Logged);
			Mouse(centre + new Vector2(100f, 0f), true);
			Mouse(centre + new Vector2(100f, 0f), false);
			PlayerLoop.Step();
			Assert.Contains("dial at end", Logged);
		}
	}
}
