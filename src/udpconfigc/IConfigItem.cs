namespace com.priroza.udpconfigc
{
    /// <summary>
    /// Represents a configuration item
    /// </summary>
    public interface IConfigItem
    {
        /// <summary>
        /// unique identifier of this item
        /// </summary>
        string Id { get; }

        /// <summary>
        /// display name of this item, shown in ui
        /// </summary>
        string Name { get; }

        /// <summary>
        /// the properties of this item
        /// </summary>
        string PropertiesText { get; }

        /// <summary>
        /// type of this item
        /// </summary>
        ConfigItemType ItemType { get; }

        /// <summary>
        /// state of item, for display in ui
        /// </summary>
        ConfigItemOperationState OperationState { get; }

        /// <summary>
        /// whether this item has un-committed changes
        /// </summary>
        bool ChangesPending { get; }

        /// <summary>
        /// first parent in tree, null if root itself
        /// </summary>
        IConfigItem RootItem { get; }

        /// <summary>
        /// parent of this item, null if root
        /// </summary>
        IConfigItem ParentItem { get; }

        /// <summary>
        /// children belonging to this item
        /// </summary>
        IConfigItemCollection SubItems { get; }
    }
}
