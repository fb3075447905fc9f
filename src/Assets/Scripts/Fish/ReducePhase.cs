// Fases de la pesca: Prev (lanzando o en reposo), Moving (el marcador recorre la barra; tocar para pescar), Pull (sacando la pieza)
public enum ReducePhase
{
	Prev,
	Moving,
	Pull
}
