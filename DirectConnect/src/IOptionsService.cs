/*
 * Contracts for showing an options view, describing option pages by category, view type and order,
 * and reading or writing typed option values per category and key.
 */
using System;
using System.ComponentModel;

namespace DirectConnect
{
    public interface IOptionsService
    {
        void Show();
        bool IsActive { get; }
    }

    namespace Options
    {
        public interface OptionRegistration
        {
            string Category { get; }
            Type ViewType { get; }

            int OrderIndex { get; }
        }

        public interface IOptionsCache
        {
            T GetOption<T>(string category, string key, T fallbackValue);

            bool SetOption<T>(string category, string key, T value);
        }
    }
}
