/*
 * Handles a press on an item button during car customization by mapping each item to the selected
 * car's own reference item and applying it to that car. A car not yet purchased only previews the
 * items. For a purchased car, items that are all owned are selected and applied and the BuyMessage
 * dialog is hidden; otherwise they are previewed and passed to the dialog, which opens with "Buy".
 * OnItemPressed is then sent to each object in forwards, but only on the purchased-car path.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarItemCommand : MonoBehaviour {

    #region Definitions

    [System.Serializable]
    public class ItemsContainer
    {
        public string category;
        public int id;
    }
    

    #endregion


    public ItemsContainer[] container;
    public string owner;
    public List<Item> items;
    public GameObject[] forwards;

    #region Private Methods

    /// <summary>
    /// Takes the first UIGridSelected named CarSelection among active objects and returns its
    /// Selected object directly, so such a grid must exist when a press happens.
    /// </summary>
    private GameObject getSelectedCar()
    {
        UIGridSelected[] grids = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
        UIGridSelected carSelectionGrid = null;
        foreach (UIGridSelected grid in grids)
        {
            if (grid.name == "CarSelection")
            {
                carSelectionGrid = grid;
                break;
            }
        }
        return carSelectionGrid.Selected;
    }

    #endregion

    #region Events


    /// <summary>
    /// Acts only on press, not on release; a null or empty items list does nothing.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if(items == null || items.Count == 0)
            {
                return;
            }

            GameObject carObj = getSelectedCar();
            CarInformations carInfos = carObj.GetComponent<CarInformations>();
            CustomizeCar customizeCar = carObj.GetComponentInChildren<CustomizeCar>();
            // Unpurchased car: the items are previewed without Select, without the dialog and
            // without forwarding.
            if (!carInfos.CarInfo.IsPurchased())
            {
                foreach (Item item in items)
                {
                    Item referenceItem = customizeCar.Data.GetReferenceItem(item);                 
                    referenceItem.Change(customizeCar.gameObject);
                     
                }               
                return;
            }


            BuyMessage buyMsg = FindObjectOfType(typeof(BuyMessage)) as BuyMessage;
            // Set before the branch so the dialog targets this car in both the hide and the show
            // case.
            buyMsg.ownerObj = customizeCar.gameObject;
            bool allPurchased = true;
            foreach (Item item in items)
            {
                if (!customizeCar.Data.GetReferenceItem(item).IsPurchased())
                {
                    allPurchased = false;
                    break;
                }              
            }
            // Items are selected only when every one is owned; a single unowned item sends all of
            // them to the dialog.
            if (allPurchased)
            {
                foreach (Item item in items)
                {
                    Item referenceItem = customizeCar.Data.GetReferenceItem(item);
                    referenceItem.Select();
                    referenceItem.Change(carObj.GetComponentInChildren<CustomizeCar>().gameObject);                   
                }
                buyMsg.Hide();
            } else
            {
                buyMsg.items = new List<Item>();
                buyMsg.car = null;
                foreach(Item item in items)
                {
                    
                    Item referenceItem = customizeCar.Data.GetReferenceItem(item);
                    referenceItem.Change(carObj.GetComponentInChildren<CustomizeCar>().gameObject);
                    // The reference copy, the car's own item, is handed to the dialog.
                    buyMsg.items.Add(referenceItem);
                }                
                buyMsg.Show("Buy");
            }
            foreach (GameObject g in forwards)
            {
                g.SendMessage("OnItemPressed", this);
            }
        }
    }
    #endregion



}
