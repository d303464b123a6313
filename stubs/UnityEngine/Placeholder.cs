// temporary; removed once the engine stand-in lands
