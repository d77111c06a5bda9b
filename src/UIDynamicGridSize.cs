/*
 * Resizes a GridLayoutGroup's cells so they fill the RectTransform along the constrained axis. It
 * runs every LateUpdate and on inspector edits, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent (typeof (GridLayoutGroup))]
public class UIDynamicGridSize : MonoBehaviour
{
    private RectTransform _rect;
    private GridLayoutGroup _grid;

    void LateUpdate ()
    {
        AdjustGridSize ();
    }

    void OnValidate ()
    {
        AdjustGridSize ();
    }

    private void AdjustGridSize ()
    {
        if (_grid == null)
        {
            _grid = GetComponent<GridLayoutGroup> ();
        }

        if (_rect == null)
        {
            _rect = transform as RectTransform;
        }

        // Skipped while the rect has no width, such as before layout. With fixed columns, the
        // width left after spacing is shared: 320 wide, 3 columns and spacing 10 give (320 − 20) /
        // 3 = 100. Flexible grids keep their size.
        if (_rect.rect.width > 0)
        {
            Vector2 size = _grid.cellSize;

            if (_grid.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                size.x = (_rect.rect.width - _grid.spacing.x * (_grid.constraintCount - 1)) / _grid.constraintCount;
            }
            else if (_grid.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                size.y = (_rect.rect.height - _grid.spacing.y * (_grid.constraintCount - 1)) / _grid.constraintCount;
            }

            // Writes only on a real change, so an unchanged size doesn't dirty the layout every
            // frame.
            if (!Mathf.Approximately (size.x, _grid.cellSize.x) || !Mathf.Approximately (size.y, _grid.cellSize.y))
            {
                _grid.cellSize = size;
            }
        }
    }
}
