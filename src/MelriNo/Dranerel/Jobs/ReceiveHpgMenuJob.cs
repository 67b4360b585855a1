/*
 * Fetches the HPG menu structure in two requests. Selector byte 0 returns the standard entries and
 * selector byte 1 the extended ones, and both are parsed into the HPG manager's menu. Then every
 * entry ID the menu reports gets its own item request, and the reply is turned into a
 * MenuItemClass and stored under that ID. The structure must be read first, because the entry ID
 * list comes from it.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job holt die Menüstruktur des Templates ab.
    /// </summary>
    public class ReceiveHpgMenuJobClass : JobClass 
    {

        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        public ReceiveHpgMenuJobClass(DeviceClass device)
            : base(device) { }


        /// <summary>
        /// Hole Menüstruktur vom Gerät.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ReadingMenus;

            ReceiveMenusIds(connection);
            // GetEntryIds is evaluated after ReceiveMenusIds returns, so it covers the entries of
            // both lists just parsed.
            ReceiveMenuItems(connection, device.HpgManager.Menu.GetEntryIds());
        }

        private void ReceiveMenusIds(BpConnectionClass connection)
        {
            connection.Prepare(this.device, MessageNumberEnum.HpgMenu);
            connection.Writer.WriteByte((byte)0);
            connection.Transfer(0);
            try
            {
                device.HpgManager.Menu.ReadStandarEntriesFromBuffer(connection.Reader);
            }
            catch (Exception ex)
            {
                // Each list has its own error text, so a failure shows whether the standard or the
                // extended list was bad.
                throw new UserException(Texts.ReadingMenusErrorStartMenu, ex);
            }

            connection.Prepare(this.device, MessageNumberEnum.HpgMenu);
            connection.Writer.WriteByte((byte)1);
            connection.Transfer(0);
            try
            {
                device.HpgManager.Menu.ReadExtendedEntriesFromBuffer(connection.Reader);
            }
            catch (Exception ex)
            {
                throw new UserException(Texts.ReadingMenusErrorExtenedMenu, ex);
            }

        }


        /// <summary>
        /// Hole die MenuItems zu den EntryIds vom Gerät.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        protected void ReceiveMenuItems(BpConnectionClass connection, IList<int> entryIds)
        {
            for(int i=0;i<entryIds.Count;i++)
            {
                // Progress is set before each request from the number of requests started. For
                // example, 4 entries give 0.25, 0.5, 0.75 and 1.0.
                progressValue = ((float)(i + 1)) / entryIds.Count;

                connection.Prepare(this.device, MessageNumberEnum.HpgMenuItem);
                // The entry ID is sent as one byte.
                connection.Writer.WriteByte((byte)entryIds[i]);
                connection.Transfer(2);

                // Exceptions from creating an item are not wrapped and propagate unchanged.
                MenuItemClass newItem = MenuItemClass.CreateFromBuffer(connection.Reader, this.device.HpgManager);
                device.HpgManager.Menu.SetMenuItem(entryIds[i],  newItem);
            }

            progressValue = 1f;
            progressText = Texts.FinishedReadingMenus;
        }
    }
}
