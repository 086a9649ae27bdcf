/*
 * Holds a user's storage figures for binding: assigning spaceReturn copies its used and total
 * space into the UserSpaceModel created by the constructor. The assigned value must not be null,
 * since its fields are read directly.
 */
using SyreBex.Model;

namespace SyreBex.ViewModel
{
    public class UserSpaceViewModel
    {
        private SpaceReturn _spaceReturn;

        public UserSpaceModel Model { get; set; }

        public SpaceReturn spaceReturn
        {
            get => _spaceReturn;
            set
            {
                _spaceReturn = value;
                Model.UserSpace = value.usedSpace;
                Model.AllStorage = value.allSpace;
            }
        }

        public UserSpaceViewModel()
        {
            Model = new UserSpaceModel();
        }       
    }

    public class SpaceReturn
    {
        public long usedSpace;
        public long allSpace;
    }
}
