/*
 * Pairs a bindable value with a bilingual Title, and MvvmLight's Set raises PropertyChanged only
 * when the assigned value differs.
 */
using GalaSoft.MvvmLight;

namespace Zenvavan.Meltaria.Tools.Model
{
    public class Data<T> : ViewModelBase
    {
        private T _value;

        public T Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        /// <summary>
        /// Starts as an empty Title, so a Data built with the one-argument constructor still has
        /// one.
        /// </summary>
        private Title _title = new Title();

        public Title Title
        {
            get => _title;
            set => Set(ref _title, value);
        }

        public Data(T t)
        {
            Value = t;
        }

        public Data(T t, Title title)
        {
            Value = t;
            Title = title;
        }
    }
}
