/*
 * Key/value pair data object derived from BaseModel; both members wrap private fields that start
 * null.
 */
namespace SyreBex.Model.SqlTable.Main
{
    public class UserProperties : BaseModel
    {
        public string Key {
            get { return _key; }
            set { _key = value; }
        }
        public string Value{
            get { return _value; }
            set { _value = value; }
        }

        private string _key;
        private string _value;
    }
}
