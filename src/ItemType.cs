// アイテム種類: one set of item_type numbers, declared in ItemData (ItemData.ItemType).
global using ItemType = ItemData.ItemType;
