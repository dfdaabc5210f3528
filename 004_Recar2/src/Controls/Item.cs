using System;

namespace Recar2.Controls
{
    /// <summary>
    /// Представляет перечислимое значение для отображения в элементах управления
    /// </summary>
    /// <typeparam name="T">Тип элемента</typeparam>
    public class Item<T> where T : Enum
    {
        /// <summary>
        /// Возвращает перечислимое значение
        /// </summary>
        public T EnumValue { get; }

        /// <summary>
        /// Возвращает текстовое значение
        /// </summary>
        public string Value => EnumValue.ToString();

        /// <summary>
        /// Инициализирует новый экземпляр класса Item, заполняя
        /// его перечислимыми данными
        /// </summary>
        /// <param name="item">Перечислимые данные</param>
        public Item(T item) =>
            EnumValue = item;

        /// <summary>
        /// Возвращает текстовое отображение элемента
        /// </summary>
        public override string ToString() =>
            Value;
    }
}
