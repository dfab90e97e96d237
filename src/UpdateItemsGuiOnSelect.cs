/*
 * When an item is selected, asks the first GarageGui found to refresh its item display.
 */
using UnityEngine;

public class UpdateItemsGuiOnSelect : MonoBehaviour
{
    void OnSelectItem()
    {
        GarageGui gui = FindObjectOfType(typeof(GarageGui)) as GarageGui;
        if (gui)
        {
            gui.UpdateItemsGui();
        }
    }

}
