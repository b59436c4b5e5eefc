/*
 * Sample shop strip that keeps a fixed pool of item views and fills it from a
 * DatabaseManager.GunClass. Init must run first to create count hidden copies of the prefab under
 * itemParent. Set then shows one view per gun, wires each click to select bought guns, and scrolls
 * the parent so the selected gun sits near the middle. Selection changes go through
 * ChangeSelectedItem, which unselects the old view before selecting the new one.
 */
using QuanoDex;
using UnityEngine;


public class Sample_GunShop: MonoBehaviour
{
    [System.Serializable]
    public class ShopItemsDataClass
    {
        [SerializeField]
        int count = 10;

        [SerializeField]
        private Transform itemParent;

        [SerializeField]
        private GameObject itemPrefab;

        [HideInInspector]
        public Sample_ItemInGunShop[] Items;

        private int indexSelected;
        private int indexPrePreviewSelected;
        Vector2 rectOffset;
        private float itemRectSiz;
        private int activeItems;

        private UnityEngine.Events.UnityAction SetAction;
        public void Init()
        {

            Items = new Sample_ItemInGunShop[count];
            for (int i = 0; i < count; i++)
            {
                Items[i] = Instantiate(itemPrefab).GetComponent<Sample_ItemInGunShop>();
                Items[i].transform.SetParent(itemParent);
                Items[i].transform.localScale = Vector3.one;
                // Appends the pool index to each copy's name so the copies can be told apart.
                Items[i].name += i.ToString();
                Items[i].gameObject.SetActive(false);
            }
        }

        public void Set(DatabaseManager.GunClass gunClass)
        {
            SetAction =delegate
            {
                Set(gunClass);
            };
            
            // An empty gun class hides all views and returns before any selection is touched.
            if (gunClass.Items.Length == 0)
            {
                Close();
                return;
            }
            activeItems = 0;
            indexSelected = gunClass.Index;
            ChangeSelectedItem(indexSelected);
            for (int i = 0; i < Items.Length; i++)
            {
                if(i< gunClass.Items.Length)
                {
                    // Copies the loop index so each click handler keeps its own index instead of
                    // sharing the loop variable's final value.
                    var TheIndex = i;
                    Items[i].gameObject.SetActive(true);
                    Items[i].Init(
                        gunClass.Items[i].UiIcon,
                        gunClass.Items[i].unlockStars.ToString(),
                        gunClass.Items[i].bought,
                        gunClass.Items[i].GetPrice,
                        delegate
                        {
                            // Clicking a gun that has not been bought does nothing here.
                            if (gunClass.Items[TheIndex].bought)
                            {
                                gunClass.Select(TheIndex);
                                ChangeSelectedItem(TheIndex);
                            }
                        },
                        indexSelected == i,
                        !gunClass.Items[i].unlockedItem
                        );

                    activeItems++;
                }
                else
                {
                    Items[i].gameObject.SetActive(false);
                }
            }

            itemRectSiz = Items[0].GetComponent<RectTransform>().sizeDelta.x;

            // Integer division centres the strip. For example, with 5 active items, selected index
            // 4 and a width of 100, the offset is (2 - 4) * 100 = -200.
            rectOffset.x = ((activeItems / 2) - indexSelected) * itemRectSiz;
            itemParent.GetComponent<RectTransform>().anchoredPosition = rectOffset;
        }

        public void Close()
        {
            for (int i = 0; i < Items.Length; i++)
            {
                Items[i].gameObject.SetActive(false);
            }
        }

        public void ReadyToBuyItem(int index)
        {
            // Remembers the previous selection before switching to the buy preview.
            indexPrePreviewSelected = indexSelected;
            indexSelected = index;
            Items[indexSelected].ReadyToBuy();
        }
        public void ChangeSelectedItem(int newIndex)
        {
            Items[indexSelected].UnSelect();
            indexSelected = newIndex;
            Items[indexSelected].Select();
        }
    }

    [SerializeField]
    private ShopItemsDataClass ShopItemsData;


    private void Start()
    {
    }

    private void Update()
    {
    }

}
