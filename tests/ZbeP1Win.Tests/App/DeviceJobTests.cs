using System;
using System.Windows.Forms;
using MelriNo.ZbeP1Win;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.App
{
	/// <summary>
	/// MainForm's jobs against the device stand-in.
	/// </summary>
	[Collection("Forms")]
	public class DeviceJobTests
	{
		private static MainForm Connect(DeviceStandIn standIn)
		{
			MainForm form = MainFormDriver.Start("en-US", standIn.PortName);
			MainFormDriver.Connect(form);
			Assert.Equal("Disconnect", MainFormDriver.Item(form, "connectToolStripMenuItem").Text);
			return form;
		}

		private static void Disconnect(MainForm form)
		{
			MainFormDriver.Click(form, "connectToolStripMenuItem");
			form.Close();
		}

		/// <summary>
		/// Receives the configuration and acts on the dialog that shows it; the action closes the dialog.
		/// </summary>
		private static void Receive(MainForm form, Action<Form> action)
		{
			bool closed = false;
			MainFormDriver.Then(dialog => dialog != form, dialog =>
			{
				dialog.FormClosed += delegate { closed = true; };
				action(dialog);
			});
			MainFormDriver.Click(form, "receiveConfigurationToolStripMenuItem");
			MainFormDriver.Pump(() => closed);
		}

		[Theory]
		[InlineData("hpg", "PrimaryUpper1TextBox", "150.0", "Transmit")]
		[InlineData("hpg3000", "PrimaryUpper1TextBox", "150.0", "Transmit")]
		[InlineData("eds81x", "SwitchPointTextBox", "150", "Transmit")]
		[InlineData("eds4000", "SwitchingPoint1Value", "150.0", "Transmit")]
		public void TransmittedValueIsReceivedAgain(string sensor, string textBox, string value, string transmit)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				MainForm form = Connect(standIn);
				string message = null;
				Receive(form, dialog =>
				{
					MainFormDriver.Find<TextBox>(dialog, textBox).Text = value;
					MainFormDriver.Then(note => MainFormDriver.Shows(note, "have been transmitted"), note =>
					{
						message = "transmitted";
						ShownForm.Click(note, "Ok");
						MainFormDriver.CloseWhenIdle(dialog);
					});
					ShownForm.Click(dialog, transmit);
				});
				string received = null;
				Receive(form, dialog =>
				{
					received = MainFormDriver.Find<TextBox>(dialog, textBox).Text;
					dialog.Close();
				});
				Disconnect(form);

				Assert.NotNull(message);
				Assert.Equal(value, received);
			}
		}
	}
}
